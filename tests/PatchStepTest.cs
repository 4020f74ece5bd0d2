using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Updater;
using Xunit;

public class PatchStepTest
{
    [Fact]
    public void PatchRunsOverFramesThenLoginConfigLoadsFromItsBundle()
    {
        EngineLoop.Reset();
        AssetRegistry.BundlesFolder = Path.Combine(System.AppContext.BaseDirectory, "Bundles");
        var loader = new GameObject("Patch").AddComponent<AssetLoader>();
        GameUpdater updater = GameUpdater.instance;
        loader.SetUpdater(updater);

        // As CheckUpdate does: the handlers are added after DoUpdate, and every bundle is reported in a frame of its own.
        updater.DoUpdate("publish/vc", "http://127.0.0.1:9/unused", "key");
        var frames = new List<int>();
        UpdateInfo done = null;
        updater.OnOneUpdated += info => frames.Add(Time.frameCount);
        updater.OnAllUpdated += info => done = info;
        Assert.True(EngineLoop.RunUntil(() => done != null));
        Assert.Equal(done.numBundle, frames.Count);
        Assert.Equal(frames.Count, new HashSet<int>(frames).Count);

        string config = AssetLoader.ins().LoadData("_liinfo").text;
        Assert.Contains("\"PVPServer\"", config);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
