// Stand-in for the patcher plug-in (namespace Updater): GameUpdater and UpdateInfo. The patch is always the bundles of
// AssetRegistry.BundlesFolder (src/Bundles, one folder per bundle name); the URL the game names is never contacted. DoUpdate goes
// through the bundles one per frame on a hidden object, raising OnOneUpdating/OnOneUpdated for each and OnAllUpdated at the end.
// The settings Offline and BrokenBundle let the host or a test make the update fail (OnConnectFailed, OnOneFailed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Updater
{
    public class UpdateInfo
    {
        public string bundleName;
        public long bundleSize;
        public long bundleSizeUpdated;
        public int numBundle;
        public int numBundleUpdated;
    }

    public class GameUpdater : MonoBehaviour
    {
        /// <summary>Setting: the patch server cannot be reached, so DoUpdate ends in OnConnectFailed.</summary>
        public static bool Offline;
        /// <summary>Setting: the bundle of this name fails its update, so DoUpdate ends in OnOneFailed with its info.</summary>
        public static string BrokenBundle;

        static GameUpdater current;
        readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        Coroutine running;

        public event Action<UpdateInfo> OnOneUpdating;
        public event Action<UpdateInfo> OnOneUpdated;
        public event Action<UpdateInfo> OnAllUpdated;
        public event Action<UpdateInfo> OnOneFailed;
        public event Action OnConnectFailed;

        /// <summary>The updater, on a hidden object kept across scene loads (made again once that object is destroyed).</summary>
        public static GameUpdater instance
        {
            get
            {
                if (current == null)
                {
                    var go = new GameObject("GameUpdater") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<GameUpdater>();
                }
                return current;
            }
        }

        /// <summary>Starts the update; the events follow in the next frames. path and key name the local copy and its check
        /// in the real patcher; url is never contacted.</summary>
        public void DoUpdate(string path, string url, string key)
        {
            if (running != null) StopCoroutine(running);
            running = StartCoroutine(UpdateBundles());
        }

        IEnumerator UpdateBundles()
        {
            yield return null;
            if (Offline)
            {
                Debug.Log("[GameUpdater] cannot reach the patch server");
                OnConnectFailed?.Invoke();
                yield break;
            }
            string folder = AssetRegistry.BundlesFolder;
            if (folder == null || !Directory.Exists(folder))
            {
                Debug.LogError("[GameUpdater] no patch at " + folder);
                OnOneFailed?.Invoke(null);
                yield break;
            }
            List<string> bundles = Directory.GetDirectories(folder, "*", SearchOption.AllDirectories)
                .Where(d => Directory.GetFiles(d).Length > 0)
                .Select(d => d.Substring(folder.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'))
                .OrderBy(n => n, StringComparer.Ordinal).ToList();
            var info = new UpdateInfo { numBundle = bundles.Count };
            foreach (string bundle in bundles)
            {
                string[] files = Directory.GetFiles(Path.Combine(folder, bundle)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                info.bundleName = bundle;
                info.bundleSize = files.Sum(f => new FileInfo(f).Length);
                info.bundleSizeUpdated = 0;
                OnOneUpdating?.Invoke(info);
                if (string.Equals(bundle, BrokenBundle, StringComparison.OrdinalIgnoreCase))
                {
                    Debug.LogError("[GameUpdater] bundle " + bundle + " failed its update");
                    OnOneFailed?.Invoke(info);
                    yield break;
                }
                foreach (string file in files)
                {
                    info.bundleSizeUpdated += File.ReadAllBytes(file).Length;
                    OnOneUpdating?.Invoke(info);
                }
                info.numBundleUpdated++;
                OnOneUpdated?.Invoke(info);
                yield return null;
            }
            OnAllUpdated?.Invoke(info);
        }

        /// <summary>Opens a bundle of the patch (the one already open under that name, if any).</summary>
        public AssetBundle LoadAssetBundle(string name, bool loadDependencies)
        {
            AssetBundle bundle;
            if (!loaded.TryGetValue(name, out bundle) || bundle == null)
                loaded[name] = bundle = AssetBundle.LoadFromFile(name);
            return bundle;
        }

        public void DestroyAssetBundle(string name, bool unloadAll)
        {
            AssetBundle bundle;
            if (!loaded.TryGetValue(name, out bundle)) return;
            loaded.Remove(name);
            bundle.Unload(unloadAll);
        }
    }
}
