// Stand-in for the engine's serialization as far as scenes and prefabs need it: Instantiate's deep copy (Cloner) and the wiring of a
// scene or prefab that the host builds (SceneWiring): each serialized field left null gets what the editor would have given it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in types whose fields the engine itself copies (all of them, not only the serialized ones).</summary>
    internal static class SerializedFields
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static bool IsEngineType(Type t) => t.Assembly == engine;

        /// <summary>The fields the engine serializes: every field of a stand-in type, and on the game's own types the public or
        /// [SerializeField] ones that are not static, readonly or [NonSerialized].</summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsLiteral || fi.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    if (!IsEngineType(t) && !fi.IsPublic && !fi.IsDefined(typeof(SerializeField), true)) continue;
                    list.Add(fi);
                }
            }
            return cache[type] = list.ToArray();
        }

        public static bool ShownInInspector(FieldInfo fi) => !fi.IsDefined(typeof(HideInInspector), true);

        /// <summary>A type whose values the engine serializes: a primitive, an enum, a string, an engine object, or a [Serializable]
        /// type; an array or a List of such.</summary>
        public static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }
        static bool Element(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)));
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<object, object>();
            EngineLoop.BeginDefer();
            GameObject copy;
            try
            {
                copy = CopyHierarchy(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, worldSpace && position == null);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { EngineLoop.EndDefer(true); }
            return original is GameObject ? copy : (Object)map[original];
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo fi in SerializedFields.Fields(original.GetType())) fi.SetValue(copy, fi.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst;
            RectTransform s = (RectTransform)src.transform, d = (RectTransform)dst.transform;
            map[s] = d;
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.pivot = s.pivot; d.sizeDelta = s.sizeDelta;
            foreach (Component c in src.components.Skip(1).ToList())
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(dst);
                if (n is Behaviour nb && c is Behaviour cb && !cb.enabled) nb.SetEnabledQuietly(false);
                dst.components.Add(n);
                map[c] = n;
                EngineLoop.OnComponentAdded(n);
            }
            foreach (Transform child in s.children.ToList())
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform.parentTransform = d;
                d.children.Add(cc.transform);
            }
            return dst;
        }

        static readonly object Keep = new object();

        /// <summary>Copies the serialized fields; a value the engine does not serialize keeps what the new instance was given.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo fi in SerializedFields.Fields(from.GetType()))
            {
                object v = CopyValue(fi.GetValue(from), fi.FieldType, map, SerializedFields.IsEngineType(fi.DeclaringType));
                if (v != Keep) fi.SetValue(to, v);
            }
        }

        static object Element(object v) => v == Keep ? null : v;

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, bool engineField)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array arr)
            {
                var a = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = a;
                for (int i = 0; i < arr.Length; i++) a.SetValue(Element(CopyValue(arr.GetValue(i), t.GetElementType(), map, engineField)), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (object e in (IList)v) l.Add(Element(CopyValue(e, t.GetGenericArguments()[0], map, engineField)));
                return l;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dct = (IDictionary)Activator.CreateInstance(t);
                map[v] = dct;
                foreach (DictionaryEntry e in (IDictionary)v) dct[e.Key] = Element(CopyValue(e.Value, t.GetGenericArguments()[1], map, engineField));
                return dct;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return engineField ? v : Keep;
        }
    }

    /// <summary>Wires what the host builds as the editor would have: every serialized field (public or [SerializeField], not
    /// [HideInInspector] or [NonSerialized]) still null gets a value. An object or component reference gets the one component of that
    /// game type the host made, or else a new child object named after the field carrying that component (a TMP_Text field gets a
    /// TextMeshProUGUI, as the editor's text objects are); art gets a blank placeholder;
    /// strings become "", arrays and lists empty, [Serializable] classes a new instance. Objects the game makes at run time are never
    /// wired.</summary>
    public static class SceneWiring
    {
        const int MaxDepth = 4;

        public static void Fill(IList<GameObject> made, bool sceneToo = true)
        {
            var built = made.SelectMany(g => g.components).Where(c => !(c is Transform)).ToList();
            var existing = (sceneToo ? EngineLoop.SceneObjects().SelectMany(g => g.components) : Enumerable.Empty<Component>())
                .Concat(built).Where(c => !(c is Transform)).Distinct().ToList();
            foreach (Component c in built) FillObject(c, c.gameObject, existing, 0);
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>> leftEmpty
            = new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>>();

        /// <summary>Marks fields the scene or prefab leaves empty (None in the editor, e.g. filled at run time): Fill keeps them null.</summary>
        public static void LeaveEmpty(object target, params string[] fieldNames)
            => leftEmpty.GetOrCreateValue(target).UnionWith(fieldNames);

        static void FillObject(object target, GameObject owner, List<Component> existing, int depth)
        {
            leftEmpty.TryGetValue(target, out HashSet<string> empty);
            foreach (FieldInfo fi in SerializedFields.Fields(target.GetType()))
            {
                if (!SerializedFields.ShownInInspector(fi) || fi.GetValue(target) != null || (empty != null && empty.Contains(fi.Name))) continue;
                object v = Make(fi.FieldType, fi.Name, owner, existing, depth);
                if (v != null) fi.SetValue(target, v);
            }
        }

        static object Make(Type type, string fieldName, GameObject owner, List<Component> existing, int depth)
        {
            if (type == typeof(string)) return "";
            if (!SerializedFields.Serializable(type)) return null;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(TMPro.TMP_Text)) type = typeof(TMPro.TextMeshProUGUI);
            if (depth >= MaxDepth || type.IsAbstract || type.IsInterface) return null;
            if (type == typeof(GameObject)) return Child(owner, fieldName).gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!SerializedFields.IsEngineType(type))
                {
                    var same = existing.Where(c => c.GetType() == type && !c.destroyed).ToList();
                    if (same.Count == 1) return same[0];
                }
                Transform child = Child(owner, fieldName);
                if (type == typeof(Transform) || type == typeof(RectTransform)) return child;
                Component made = child.gameObject.AddComponent(type);
                FillObject(made, child.gameObject, existing, depth + 1);
                return made;
            }
            if (AssetRegistry.IsArt(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return AssetRegistry.Placeholder(type, fieldName);
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Object).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type);
                FillObject(o, owner, existing, depth + 1);
                return o;
            }
            return null;
        }

        static Transform Child(GameObject owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }
}
