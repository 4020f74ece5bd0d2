using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineLoopTest
{
    [Fact]
    public void PreLoadStartAsksForInitScene()
    {
        EngineLoop.Reset();
        BuildSettings.Clear();
        BuildSettings.Add("PreLoad", () => new GameObject("Loading", typeof(PreLoad)));
        BuildSettings.Add("InitScene", () => new GameObject("Init"));
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        Assert.Equal("PreLoad", SceneManager.GetActiveScene().name);
        Transform spinner = GameObject.Find("Loading").GetComponent<PreLoad>().loadingImg;
        EngineLoop.Step();
        Assert.Equal("InitScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Init"));
        Assert.True(spinner == null);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
