using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The standard-input commands that stand in for the touch screen:
    /// call &lt;Type&gt;.&lt;Method&gt; [args], click &lt;path&gt;, drag &lt;path&gt; &lt;dx&gt; &lt;dy&gt;, type &lt;path&gt; &lt;text&gt;, tilt &lt;x&gt; &lt;y&gt; &lt;z&gt;, wait &lt;seconds&gt;, show, push &lt;command&gt;, opponent &lt;politician&gt; &lt;against&gt;, quit.</summary>
    public sealed class Commands
    {
        readonly TextWriter output;
        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs frames until the start has settled (the boot's patch, tables and sign-in).</summary>
        public void Settle(float seconds = 5f) => EngineLoop.Run(seconds);

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "tilt":
                        float[] v = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        Input.acceleration = new Vector3(v[0], v[1], v[2]);
                        break;
                    case "call": Call(rest); EngineLoop.Step(); break;
                    case "click": Click(rest); EngineLoop.Step(); break;
                    case "drag":
                        string[] d = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Drag(d[0], new Vector2(float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture)));
                        EngineLoop.Step();
                        break;
                    case "type":
                        int space = rest.IndexOf(' ');
                        Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
                        EngineLoop.Step();
                        break;
                    case "show": Show(); break;
                    case "push": Push(rest); break;
                    case "opponent": output.WriteLine(Opponent.Join(rest)); break;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("command failed: " + (e is TargetInvocationException t ? t.InnerException : e));
            }
            return true;
        }

        /// <summary>Invokes the handler on the active component of that type, as a wired button does.</summary>
        public void Call(string spec)
        {
            string[] parts = spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int dot = parts[0].LastIndexOf('.');
            string typeName = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1);
            Type type = typeof(ProtocolManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)
                        ?? throw new ArgumentException("no type " + typeName);
            string[] args = parts.Skip(1).ToArray();
            MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                               .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length)
                           ?? throw new ArgumentException("no method " + typeName + "." + method + " taking " + args.Length + " arguments");
            object target = null;
            if (!m.IsStatic)
            {
                target = UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no active " + typeName);
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = m.Invoke(target, values);
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            output.WriteLine("called " + typeName + "." + method);
        }

        static object Convert(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return int.TryParse(s, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, s);
            if (t == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        /// <summary>The active object at a path from a root ("Canvas/panel/btn"), or else the active object whose path ends so. Where
        /// siblings share a name, "name#2" is the second of them, as Show prints it.</summary>
        public static GameObject Find(string path)
        {
            GameObject go = path.Contains("#") ? null : GameObject.Find(path);
            if (go == null && (path.Contains("/") || path.Contains("#")))
            {
                Transform[] roots = Roots();
                go = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                        .FirstOrDefault(g => EndsAt(PathOf(g, roots), path) || EndsAt(PathOf(g, roots, false), path));
            }
            return go ?? throw new ArgumentException("no active object at " + path);
        }

        static bool EndsAt(string full, string path) => full == path || full.EndsWith("/" + path);

        /// <summary>The active root objects, the siblings of a root in its path.</summary>
        static Transform[] Roots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(r => r.parent == null).ToArray();

        /// <summary>The object's path from its root; with numbered, a name that its siblings (for a root, the other roots) share carries
        /// its place among them ("#2").</summary>
        static string PathOf(GameObject go, Transform[] roots = null, bool numbered = true)
        {
            string p = null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Transform[] namesakes = (t.parent != null ? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild) : roots ?? Roots())
                                        .Where(s => s.name == t.name).ToArray();
                string name = numbered && namesakes.Length > 1 ? t.name + "#" + (Array.IndexOf(namesakes, t) + 1) : t.name;
                p = p == null ? name : name + "/" + p;
            }
            return p;
        }

        /// <summary>A tap on the object: pointer down, up and click go to the handlers under the finger, as the event system sends them.</summary>
        public void Click(string path)
        {
            GameObject go = Find(path);
            EventSystem system = EventSystem.current;
            if (system != null) system.pointerOver = go;
            var data = new PointerEventData(system) { pointerPress = go };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            if (system != null) system.pointerOver = null;
            output.WriteLine("clicked " + PathOf(go));
        }

        /// <summary>A finger drawn across the object by (dx, dy) screen pixels from its place on the screen: pointer down, begin drag, then
        /// a drag of at most 50 pixels a frame, end drag and pointer up, as the event system sends them to the handlers under the finger;
        /// Input.mousePosition and the first touch (Began, Moved, Ended) follow the finger.</summary>
        public void Drag(string path, Vector2 by)
        {
            GameObject go = Find(path);
            EventSystem system = EventSystem.current;
            if (system != null) system.pointerOver = go;
            Vector2 at = ScreenPoint(go);
            var data = new PointerEventData(system) { pointerPress = go, position = at, pressPosition = at };
            Finger(at, Vector2.zero, TouchPhase.Began);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            EngineLoop.Step();
            data.pointerDrag = go;
            data.dragging = true;
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.beginDragHandler);
            int steps = Math.Max(1, (int)Math.Ceiling(by.magnitude / 50f));
            for (int i = 0; i < steps; i++)
            {
                data.delta = by / steps;
                data.position += data.delta;
                Finger(data.position, data.delta, TouchPhase.Moved);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.dragHandler);
                EngineLoop.Step();
            }
            data.dragging = false;
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.endDragHandler);
            Finger(data.position, Vector2.zero, TouchPhase.Ended);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (system != null) system.pointerOver = null;
            output.WriteLine("dragged " + PathOf(go));
        }

        /// <summary>Where the object is on the screen: a UI object by its place on its root canvas, whose middle is the screen's; another
        /// object through the main camera.</summary>
        static Vector2 ScreenPoint(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas == null && Camera.main != null) return Camera.main.WorldToScreenPoint(go.transform.position);
            Vector2 onCanvas = canvas != null ? canvas.rootCanvas.transform.InverseTransformPoint(go.transform.position) : Vector3.zero;
            return onCanvas + new Vector2(Screen.width, Screen.height) / 2;
        }

        /// <summary>The finger at that point: the mouse position and the first touch.</summary>
        static void Finger(Vector2 at, Vector2 delta, TouchPhase phase)
        {
            Input.mousePosition = at;
            Input.SetTouches(new Touch { position = at, deltaPosition = delta, phase = phase, tapCount = 1 });
        }

        /// <summary>Types the text into the input field at that path and ends the edit.</summary>
        public void Type(string path, string text)
        {
            GameObject go = Find(path);
            TextInput field = go.GetComponent<TextInput>() ?? throw new ArgumentException("no input field at " + path);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            output.WriteLine("typed into " + PathOf(go));
        }

        /// <summary>Has the SmartFox stand-in the host runs send that server message, with its payload from the reply file's "pushes".</summary>
        public void Push(string command) => output.WriteLine("pushed " + command + " to " + Servers.SmartFox.Push(command) + " sessions");

        /// <summary>The active scene and the texts on screen, each with the path of its object, and where each fighter (an object with a
        /// Rigidbody), with its tag (Player or Enemy), stands on the ground (x, z).</summary>
        public void Show()
        {
            output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            Transform[] roots = Roots();
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                output.WriteLine("  " + PathOf(t.gameObject, roots) + ": " + t.text);
            foreach (TMPro.TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                output.WriteLine("  " + PathOf(t.gameObject, roots) + ": " + t.text);
            foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} ({1}) stands at x {2:F2}, z {3:F2}", PathOf(body.gameObject, roots), body.tag, body.position.x, body.position.z));
        }
    }
}
