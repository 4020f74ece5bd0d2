// Stand-in for what the engine draws or plays, reduced to kept state: Camera (plain perspective/orthographic projections), Animator
// (parameters, current state and the clips' events, no animation plays), AudioSource/AudioClip (play state over virtual time, no
// sound), renderers, materials, textures, sprites, meshes, particle systems and fonts (blank), and the Android bridge (calls recorded,
// default answers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for the engine's rendering, animation, audio and Android types by keeping only
    /// their settable state. Nothing is drawn or heard. Animator states, audio play time and
    /// Android calls are tracked so that scripts can read them back.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; set; } = 64;
        public int height { get; set; } = 64;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture { }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        /// <summary>
        /// The rect and pivot arguments are ignored here, and the sprite's size comes from the
        /// whole texture, unlike Unity, which uses the given rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name ?? "" };
    }
    public class Mesh : Object { }
    public class Font : Object { }
    /// <summary>
    /// This returns a new shader for any name, unlike Unity, which gives null when no shader of
    /// that name exists.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class PhysicMaterial : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; } }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out object v) && v is float f ? f : 0f;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out object v) ? v as Texture : null;
        public bool HasProperty(string n) => props.ContainsKey(n);
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material() };
        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        /// <summary>
        /// This is true whenever the renderer is enabled and active, unlike Unity, which reports
        /// whether any camera actually sees it.
        /// </summary>
        public bool isVisible => on && gameObject.activeInHierarchy;
        /// <summary>
        /// This gives the shared array entry itself, unlike Unity, where reading material makes a
        /// per-renderer copy, so here material and sharedMaterial are the same object.
        /// </summary>
        public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return mats; } set { mats = value ?? new Material[0]; } }
        /// <summary>
        /// The bounds here are a box centred at the transform, sized by its lossy scale, unlike
        /// Unity, which uses the world-space box of the drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
    }
    public class MeshFilter : Component { public Mesh mesh; public Mesh sharedMesh; }
    public class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
        /// <summary>
        /// The point is dropped here, unlike Unity, which stores it for the line.
        /// </summary>
        public void SetPosition(int index, Vector3 p) { }
    }
    public class TrailRenderer : Renderer { public void Clear() { } }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public float duration { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public void Play() => playing = true;
        public void Play(bool withChildren) => playing = true;
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => playing = false;
        /// <summary>
        /// This stub clears playing on pause, so isStopped turns true, unlike Unity, where a paused
        /// system is neither playing nor stopped.
        /// </summary>
        public void Pause() => playing = false;
        public void Clear() { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }

        /// <summary>A value of a module; only constants are kept.</summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        /// <summary>The main module: reads and writes its system's settings.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public float startLifetimeMultiplier { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }
        /// <summary>The emission module: reads and writes its system's rate.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.emissionRate; } set { system.emissionRate = value.constant; } }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// The setter ignores its value here, unlike Unity, where setting aspect overrides the
        /// screen-based ratio.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } set { } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformPoint(p);
            if (orthographic)
                return new Vector3(0.5f + v.x / (2 * orthographicSize * aspect), 0.5f + v.y / (2 * orthographicSize), v.z);
            float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + v.x / (z * h * aspect) * 0.5f, 0.5f + v.y / (z * h) * 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 local;
            if (orthographic) local = new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, v.z);
            else
            {
                float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                local = new Vector3((v.x - 0.5f) * 2 * v.z * h * aspect, (v.y - 0.5f) * 2 * v.z * h, v.z);
            }
            return transform.TransformPoint(local);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, orthographic ? farClipPlane : 1f + nearClipPlane));
            return new Ray(orthographic ? near : transform.position, far - (orthographic ? near : transform.position));
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The events of the controller's clips (editor data the host gives): entering a state calls each event's method on
        /// the animated object's scripts that many seconds later.</summary>
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
    }
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        /// <summary>The state (or trigger) whose clip holds the event.</summary>
        public string stateName;
    }
    public class AnimatorOverrideController : RuntimeAnimatorController { }
    public class Avatar : Object { }
    public class AnimationClip : Object { public float length { get; set; } = 1f; }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float started;
        /// <summary>
        /// The length is fixed at one second, loop is false and IsTag always fails here, unlike
        /// Unity, which takes them from the playing clip and state.
        /// </summary>
        public float length => 1f;
        public float normalizedTime => length <= 0 ? 1 : (Time.time - started) / length;
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => shortNameHash;
        public bool IsName(string name) => stateName == name || (stateName != null && stateName.EndsWith("." + name));
        public bool IsTag(string tag) => false;
    }

    /// <summary>Keeps its parameters and the state last played (Play/CrossFade or a trigger set; its default state "Idle" when it is
    /// enabled); no animation is played, but the controller's events of the state entered are called on time.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<string> triggers = new List<string>();
        string state = "Idle";
        float stateStart;
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public bool applyRootMotion;
        public float speed = 1f;
        public int layerCount => 1;
        /// <summary>Every trigger that has been set, in order.</summary>
        public IReadOnlyList<string> Triggers => triggers;
        public string CurrentState => state;

        /// <summary>
        /// This hash differs from Unity's, so values stored from real Unity hashes will not match.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); Enter(name); }
        public void ResetTrigger(string name) => parameters.Remove(name);
        public bool IsParameterSet(string name) => parameters.ContainsKey(name);
        public void Play(string stateName) => Enter(stateName);
        public void Play(string stateName, int layer) => Enter(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Enter(stateName);
        public void CrossFade(string stateName, float transitionDuration) => Enter(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Enter(stateName);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) => Enter(stateName);
        public void Rebind() { parameters.Clear(); state = "Idle"; }
        void OnEnable() => Enter("Idle");
        public void Update(float deltaTime) { }
        void Enter(string s)
        {
            state = s;
            stateStart = Time.time;
            if (runtimeAnimatorController == null) return;
            foreach (AnimationEvent e in runtimeAnimatorController.events.Where(e => e.stateName == s))
                foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
                    if (m.GetType().GetMethod(e.functionName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
                        Invoker.Add(m, e.functionName, e.time, -1);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state, started = stateStart };
        /// <summary>
        /// This returns the current state here, unlike Unity, which gives an empty info when no
        /// transition is running.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state, started = stateStart };
        public bool IsInTransition(int layerIndex) => false;
        public void SetLayerWeight(int layerIndex, float weight) { }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        /// <summary>
        /// The frequency and channel count are fixed here, unlike Unity, which reads them from the
        /// clip's data.
        /// </summary>
        public int frequency => 44100;
        public int channels => 2;
    }

    /// <summary>Keeps its state; a clip "plays" for its length in virtual time. No sound.</summary>
    public class AudioSource : Behaviour
    {
        double startedAt = double.NaN;
        bool paused;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float time;
        public int priority = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        /// <summary>Clips started with PlayOneShot, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();
        public bool isPlaying => !double.IsNaN(startedAt) && !paused && (loop || clip == null || Time.unscaledValue - startedAt < clip.length);
        public void Play() { startedAt = Time.unscaledValue; paused = false; }
        public void Play(ulong delay) => Play();
        /// <summary>
        /// The delay is ignored here and play starts at once, unlike Unity, which waits the given
        /// time.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { OneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { OneShots.Add(c); }
        public void Stop() { startedAt = double.NaN; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made through the Android bridge, as "Class.member(args)"; each is also printed as it is made.</summary>
        public static readonly List<string> Calls = new List<string>();
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Record("new", args); }
        protected void Record(string member, object[] args)
        {
            Calls.Add(className + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
            Debug.Log("[Android] " + Calls.Last());
        }
        static T Answer<T>() => typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(typeof(T).Name) : default(T);
        public void Call(string methodName, params object[] args) => Record(methodName, args);
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(); }
        public void CallStatic(string methodName, params object[] args) => Record(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(); }
        public T Get<T>(string fieldName) { Record(fieldName, null); return Answer<T>(); }
        public T GetStatic<T>(string fieldName) { Record(fieldName, null); return Answer<T>(); }
        public void Set<T>(string fieldName, T val) => Record(fieldName, new object[] { val });
        public void Dispose() { }
        public override string ToString() => className;
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.CurrentSnapshot = this; }
    }
    /// <summary>Keeps its exposed parameters and the snapshot last transitioned to.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// This accepts any name and returns true, unlike Unity, which returns false for a
        /// parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
        /// <summary>
        /// This makes a snapshot for any name, unlike Unity, which gives null when the mixer has
        /// none by that name.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { new AudioMixerGroup { name = subPath, audioMixer = this } };
    }
}
