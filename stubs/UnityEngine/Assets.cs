// Stand-in for UnityEngine.Resources, TextAsset, AssetBundle and ScriptableObject, with the asset registry the host fills:
// text assets are files (src/Resources, src/Bundles/<bundle>), GameObject prefabs come from the host's prefab builders, and art
// (sprites, textures, audio, materials, animator controllers, fonts) is a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Builds the object through its constructor only, so no Awake or OnEnable is sent here,
        /// unlike Unity, whose CreateInstance calls both on the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; Complete(); }
        public Object asset { get; }
    }

    /// <summary>What the host registers: where the text assets are, and the builders of the prefabs that the game loads.</summary>
    public static class AssetRegistry
    {
        static readonly Dictionary<string, Func<string, GameObject>> builders = new Dictionary<string, Func<string, GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, int> sheets = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Folder of Resources (src/Resources).</summary>
        public static string ResourcesFolder { get; set; }
        /// <summary>Folder of the asset bundles (src/Bundles), one sub-folder per bundle name.</summary>
        public static string BundlesFolder { get; set; }

        /// <summary>Registers a prefab builder for a path ("Prefabs/Game/Actor/10001"), or for every path under a prefix ending in '/'.
        /// Bundle assets are registered as "bundle:&lt;bundle name&gt;/&lt;asset name&gt;". The builder gets the full path.</summary>
        public static void RegisterPrefab(string path, Func<string, GameObject> build) { builders[path] = build; prefabs.Remove(path); }
        /// <summary>Number of sprites sliced from a sheet loaded with LoadAll / LoadAssetWithSubAssets.</summary>
        public static void RegisterSpriteSheet(string path, int count) { sheets[path] = count; }
        internal static void Reset() { prefabs.Clear(); placeholders.Clear(); }
        public static void Clear() { builders.Clear(); sheets.Clear(); Reset(); }

        internal static bool HasPrefab(string path) => FindBuilder(path) != null;
        static Func<string, GameObject> FindBuilder(string path)
        {
            if (builders.TryGetValue(path, out var b)) return b;
            string best = builders.Keys.Where(k => k.EndsWith("/") && path.StartsWith(k, StringComparison.OrdinalIgnoreCase))
                                  .OrderByDescending(k => k.Length).FirstOrDefault();
            return best != null ? builders[best] : null;
        }

        /// <summary>The prefab at this path, built once (it is an asset: it runs no messages until instantiated).</summary>
        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p) && p != null) return p;
            var build = FindBuilder(path);
            if (build == null) return null;
            bool was = EngineLoop.BuildingAsset;
            EngineLoop.BuildingAsset = true;
            try
            {
                p = build(path);
                if (p == null) return null;
                SceneWiring.Fill(p.transform.SelfAndDescendants().Select(t => t.gameObject).ToList(), false);
            }
            finally { EngineLoop.BuildingAsset = was; }
            prefabs[path] = p;
            return p;
        }

        internal static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
            && t != typeof(GameObject) && t != typeof(TextAsset) && t != typeof(Object) && !t.IsAbstract;

        /// <summary>A blank art asset of that type named after its path; the same object for the same path.</summary>
        internal static Object Placeholder(Type type, string path)
        {
            string key = type.FullName + "|" + path;
            if (placeholders.TryGetValue(key, out Object o) && o != null) return o;
            o = (Object)Activator.CreateInstance(type, true);
            int slash = path.LastIndexOf('/');
            o.name = slash >= 0 ? path.Substring(slash + 1) : path;
            placeholders[key] = o;
            return o;
        }

        internal static T[] Sheet<T>(string path) where T : Object
        {
            int n = sheets.TryGetValue(path, out int c) ? c : 1;
            string baseName = path.Substring(path.LastIndexOf('/') + 1);
            return Enumerable.Range(0, n).Select(i => (T)Placeholder(typeof(T), path + "_" + i)).Select((s, i) => { s.name = baseName + "_" + i; return s; }).ToArray();
        }

        internal static string FindFile(string folder, string name)
        {
            if (folder == null || !Directory.Exists(folder)) return null;
            string dir = folder;
            string[] parts = name.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string sub = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (sub == null) return null;
                dir = sub;
            }
            string file = parts[parts.Length - 1];
            foreach (string ext in new[] { ".txt", ".csv", ".json", ".bytes", ".xml" })
            {
                string found = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), file + ext, StringComparison.OrdinalIgnoreCase));
                if (found != null) return found;
            }
            return null;
        }

        internal static Object Load(string folder, string prefabKey, string name, Type type)
        {
            if (type == null || type == typeof(Object))
            {
                string f = FindFile(folder, name);
                if (f != null) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
                if (HasPrefab(prefabKey)) return Prefab(prefabKey);
                return Placeholder(typeof(Texture2D), prefabKey);
            }
            if (type == typeof(TextAsset))
            {
                string f = FindFile(folder, name);
                return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
            }
            if (type == typeof(GameObject)) return Prefab(prefabKey);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject p = Prefab(prefabKey);
                return p == null ? null : p.GetComponent(type);
            }
            return IsArt(type) ? Placeholder(type, prefabKey) : null;
        }
    }

    public static class Resources
    {
        internal static void Reset() => AssetRegistry.Reset();
        /// <summary>
        /// If no file or prefab is found, this returns a blank Texture2D, and a typed load of an
        /// art type always returns a placeholder; Unity returns null when nothing is at the path.
        /// </summary>
        public static Object Load(string path) => AssetRegistry.Load(AssetRegistry.ResourcesFolder, path, path, null);
        public static Object Load(string path, Type systemTypeInstance) => AssetRegistry.Load(AssetRegistry.ResourcesFolder, path, path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// The request comes back already done, with the asset loaded during this call; in Unity
        /// the load completes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
        /// <summary>
        /// For types other than art, this loads at most the one asset at the path, not every asset
        /// under a folder there as Unity's LoadAll does.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (AssetRegistry.IsArt(typeof(T))) return AssetRegistry.Sheet<T>(path);
            T one = Load<T>(path);
            return one == null ? new T[0] : new[] { one };
        }
        /// <summary>
        /// The type argument is ignored and everything comes back as from LoadAll&lt;Object&gt;,
        /// whereas Unity returns only assets of that type.
        /// </summary>
        public static Object[] LoadAll(string path, Type type) => LoadAll<Object>(path);
        public static AsyncOperation UnloadUnusedAssets() => new ResourceRequest(null);
        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundle : Object
    {
        readonly string bundle;
        public AssetBundle() : this("") { }
        AssetBundle(string bundleName) { bundle = bundleName; name = bundleName; }
        string Folder => AssetRegistry.BundlesFolder == null ? null : Path.Combine(AssetRegistry.BundlesFolder, bundle.Replace('/', Path.DirectorySeparatorChar));

        /// <summary>Opens the bundle of that name (a folder under AssetRegistry.BundlesFolder; art needs no folder).</summary>
        public static AssetBundle LoadFromFile(string bundleName) => new AssetBundle(bundleName);
        public Object LoadAsset(string assetName) => AssetRegistry.Load(Folder, "bundle:" + bundle + "/" + assetName, assetName, null);
        public Object LoadAsset(string assetName, Type type) => AssetRegistry.Load(Folder, "bundle:" + bundle + "/" + assetName, assetName, type);
        public T LoadAsset<T>(string assetName) where T : Object => LoadAsset(assetName, typeof(T)) as T;
        public T[] LoadAssetWithSubAssets<T>(string assetName) where T : Object
            => AssetRegistry.IsArt(typeof(T)) ? AssetRegistry.Sheet<T>("bundle:" + bundle + "/" + assetName) : new[] { LoadAsset<T>(assetName) };
        public string[] GetAllAssetNames()
            => Folder != null && Directory.Exists(Folder) ? Directory.GetFiles(Folder).Select(Path.GetFileNameWithoutExtension).ToArray() : new string[0];
        /// <summary>
        /// Only marks the bundle destroyed and ignores the argument, so the assets loaded from it
        /// stay; Unity destroys them when the argument is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
