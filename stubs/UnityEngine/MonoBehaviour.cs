// Stands in for UnityEngine.MonoBehaviour: the script life cycle, coroutines, Invoke, and messages called by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _enableSent;

        internal override void ResetForClone()
        {
            base.ResetForClone();
            _awoken = _started = _enableSent = false;
        }

        // Life cycle (called by the engine) -----------------------------------------------------

        internal void EngineAwake()
        {
            if (_awoken) return;
            _awoken = true;
            Messages.Call(this, "Awake", null, false);
        }

        internal void EngineEnable()
        {
            if (_enableSent || !_awoken || !enabled || _destroyed) return;
            _enableSent = true;
            Messages.Call(this, "OnEnable", null, false);
        }

        internal void EngineDisable()
        {
            if (!_enableSent) return;
            _enableSent = false;
            Messages.Call(this, "OnDisable", null, false);
        }

        internal void EngineStart()
        {
            _started = true;
            object r;
            Messages.TryCall(this, "Start", null, false, out r);
            IEnumerator routine = r as IEnumerator;
            if (routine != null) StartCoroutine(routine);
        }

        // Coroutines ----------------------------------------------------------------------------

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!CanStart()) return null;
            return Begin((IEnumerator)Messages.InvokeMethod(this, m, value), methodName);
        }

        // coroutines run only on active objects
        bool CanStart()
        {
            if (_gameObject != null && _gameObject.activeInHierarchy && !_destroyed) return true;
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return false;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null || !CanStart()) return null;
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineHost.Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.Coroutines.ToArray())
                if (c.Owner == this && c.MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.Coroutines.ToArray())
                if (c.Owner == this) c.Stop();
        }

        // Invoke --------------------------------------------------------------------------------

        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }

        public void CancelInvoke() { EngineHost.Invokes.RemoveAll(i => i.Target == this); }
    }

    // Finds and calls the messages Unity sends by name (private methods of the script and its bases too).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] All(Type type, string name)
        {
            MethodInfo[] found;
            if (_cache.TryGetValue((type, name), out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            found = list.ToArray();
            _cache[(type, name)] = found;
            return found;
        }

        // the method taking `args` parameters (0 or 1), else the other one
        internal static MethodInfo Find(Type type, string name, int args)
        {
            MethodInfo other = null;
            foreach (MethodInfo m in All(type, name))
            {
                if (m.GetParameters().Length == args) return m;
                other = other ?? m;
            }
            return other;
        }

        internal static object InvokeMethod(object target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // Calls the message if the script has it: without a value only a method with no parameter,
        // with one the method taking it, else one with no parameter.
        internal static bool TryCall(object target, string name, object value, bool withValue, out object result)
        {
            result = null;
            MethodInfo m = Find(target.GetType(), name, withValue ? 1 : 0);
            if (m == null || (!withValue && m.GetParameters().Length == 1)) return false;
            result = InvokeMethod(target, m, value);
            return true;
        }

        internal static bool Call(object target, string name, object value, bool withValue)
        {
            object result;
            return TryCall(target, name, value, withValue, out result);
        }
    }
}
