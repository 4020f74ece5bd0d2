// Stand-in for UnityEngine.Events.UnityEventBase and UnityEvent<...>: runtime listeners (AddListener) that really run, and the
// persistent listeners the editor wires (a target object, a method name and an optional fixed argument). The persistent ones are
// serialized, so Instantiate copies them and points their targets at the copy's objects; runtime listeners are not copied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Persistent calls, one entry per listener in each list (kept as lists so that Instantiate remaps the targets).
        List<Object> persistentTargets = new List<Object>();
        List<string> persistentMethods = new List<string>();
        List<object> persistentArguments = new List<object>();
        readonly List<Delegate> calls = new List<Delegate>();

        /// <summary>Wires a listener as the editor does: calls target's method (any visibility) by name, with the fixed argument if
        /// one is given (e.g. an int for an [EnumAction] handler), else with the event's own arguments or none.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentTargets.Add(target);
            persistentMethods.Add(methodName);
            persistentArguments.Add(argument);
        }
        public int GetPersistentEventCount() => persistentTargets.Count;
        public Object GetPersistentTarget(int index) => persistentTargets[index];
        public string GetPersistentMethodName(int index) => persistentMethods[index];

        protected void AddCall(Delegate call) { if (call != null) calls.Add(call); }
        protected void RemoveCall(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
        public void RemoveAllListeners() => calls.Clear();

        /// <summary>Runs the persistent listeners, then the runtime ones, in the order they were added.</summary>
        protected void InvokeAll(object[] args)
        {
            for (int i = 0; i < persistentTargets.Count; i++)
            {
                Object target = persistentTargets[i];
                if (target == null) continue;
                MethodInfo m = FindMethod(target.GetType(), persistentMethods[i], persistentArguments[i], args, out object[] callArgs);
                if (m == null) { Debug.LogWarning("UnityEvent: no method " + persistentMethods[i] + " on " + target); continue; }
                try { m.Invoke(target, callArgs); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
            foreach (Delegate d in calls.ToList())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }

        static MethodInfo FindMethod(Type type, string name, object fixedArg, object[] eventArgs, out object[] callArgs)
        {
            callArgs = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (fixedArg != null)
                    {
                        if (ps.Length != 1) continue;
                        object a = Convert(fixedArg, ps[0].ParameterType);
                        if (a == null) continue;
                        callArgs = new[] { a };
                        return m;
                    }
                    if (ps.Length == eventArgs.Length && eventArgs.Length > 0
                        && ps.Select((p, i) => eventArgs[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(eventArgs[i])).All(ok => ok))
                    {
                        callArgs = eventArgs;
                        return m;
                    }
                    if (ps.Length == 0) { callArgs = null; return m; }
                }
            }
            return null;
        }

        static object Convert(object value, Type to)
        {
            if (to.IsInstanceOfType(value)) return value;
            try
            {
                if (to.IsEnum) return Enum.ToObject(to, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to)) return System.Convert.ChangeType(value, to);
            }
            catch (Exception) { }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }
}
