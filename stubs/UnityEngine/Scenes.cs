// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) with the build list the host sets (BuildSettings):
// a load destroys every root not kept with DontDestroyOnLoad, then runs the host's builder for that scene; the new objects get their
// Awake/OnEnable once the whole scene is built and wired.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        readonly int index;
        internal Scene(string name, int index) { sceneName = name; this.index = index; }
        public string name => sceneName;
        public int buildIndex => index;
        public string path => "Assets/Scenes/" + sceneName + ".unity";
        public bool isLoaded => sceneName != null;
        public bool IsValid() => sceneName != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            string n = sceneName;
            return EngineLoop.Roots().Where(g => EngineLoop.SceneNameOf(g) == n).ToArray();
        }
        public override string ToString() => sceneName;
    }

    /// <summary>The build list: scene names in build-index order, each with the builder that makes its root objects (set by the host).</summary>
    public static class BuildSettings
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        public static void Add(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));
        public static void Clear() => scenes.Clear();
        public static int Count => scenes.Count;
        public static int IndexOf(string name) => scenes.FindIndex(s => s.Key == name);
        public static string NameOf(int index) => index >= 0 && index < scenes.Count ? scenes[index].Key : null;
        internal static Action BuilderOf(int index) => scenes[index].Value;
    }

    public static class SceneManager
    {
        sealed class Pending { public int index; public LoadSceneMode mode; public AsyncOperation op; }
        sealed class LoadOperation : AsyncOperation { public void Done() => Complete(); }
        static readonly List<Pending> pending = new List<Pending>();
        static string activeName;
        static int activeIndex = -1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Fixed at 1 in this stub, even after additive loads, unlike Unity, where sceneCount is
        /// the number of scenes currently loaded.
        /// </summary>
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => BuildSettings.Count;
        public static Scene GetActiveScene() => new Scene(activeName, activeIndex);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(BuildSettings.IndexOf(sceneName), sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, "#" + sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(BuildSettings.IndexOf(sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, "#" + sceneBuildIndex, mode);

        static AsyncOperation Queue(int index, string what, LoadSceneMode mode)
        {
            if (index < 0 || index >= BuildSettings.Count)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new LoadOperation();
            pending.Add(new Pending { index = index, mode = mode, op = op });
            return op;
        }

        /// <summary>Runs the queued loads at the end of the frame; an async load waiting for allowSceneActivation stays at 0.9.</summary>
        internal static void ProcessLoads()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                Load(p);
            }
        }

        static void Load(Pending p)
        {
            Scene old = GetActiveScene();
            if (p.mode == LoadSceneMode.Single)
            {
                EngineLoop.UnloadScene();
                if (old.IsValid()) sceneUnloaded?.Invoke(old);
                activeName = BuildSettings.NameOf(p.index);
                activeIndex = p.index;
                Time.levelLoadTime = Time.timeValue;
            }
            EngineLoop.BeginDefer();
            try { BuildSettings.BuilderOf(p.index)(); }
            catch (Exception e) { EngineLoop.ReportException(e); }
            SceneWiring.Fill(EngineLoop.Deferred.ToList());
            EngineLoop.EndDefer();
            ((LoadOperation)p.op).Done();
            Scene now = new Scene(BuildSettings.NameOf(p.index), p.index);
            if (p.mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, now);
            sceneLoaded?.Invoke(now, p.mode);
            EngineLoop.Broadcast("OnLevelWasLoaded", p.index);
        }

        internal static void Reset()
        {
            pending.Clear(); activeName = null; activeIndex = -1;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
