// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with persistent (inspector-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Keeps the listeners. Persistent calls (what Unity's inspector wires) are serialized, so Instantiate
    /// copies them and points the ones aimed at objects of the copied hierarchy at the copies; runtime listeners
    /// (AddListener) are not copied. Invoke runs persistent calls first, then runtime listeners, each from a snapshot
    /// taken when Invoke starts, and skips listeners whose target object has been destroyed, as Unity does.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> m_PersistentCalls = new List<Delegate>();
        // Per persistent call: the fixed arguments the inspector stored for it, or null to pass the event's own arguments.
        [SerializeField] List<object[]> m_PersistentArguments = new List<object[]>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        /// <summary>Host hook: wires a parameterless method as Unity's inspector does (a persistent call).</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistent(call, null);

        /// <summary>Host hook: wires a one-parameter method with a fixed argument, as Unity's inspector does
        /// (e.g. a button's OnClick calling TabChange(2)). An argument that is an object of the copied hierarchy
        /// is pointed at its copy by Instantiate.</summary>
        public void AddPersistentListener<TArg>(UnityAction<TArg> call, TArg argument) => AddPersistent(call, new object[] { argument });

        protected void AddPersistent(Delegate call, object[] arguments)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            (m_PersistentCalls ??= new List<Delegate>()).Add(call);
            (m_PersistentArguments ??= new List<object[]>()).Add(arguments);
        }

        protected void AddCall(Delegate call) => Calls.Add(call);
        protected void RemoveCall(Delegate call) => Calls.Remove(call);

        /// <summary>Removes the runtime listeners; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners() => Calls.Clear();

        protected void InvokeAll(object[] args)
        {
            if (m_PersistentCalls != null)
            {
                Delegate[] persistent = m_PersistentCalls.ToArray();
                object[][] fixedArgs = (m_PersistentArguments ?? new List<object[]>()).ToArray();
                for (int i = 0; i < persistent.Length; i++)
                    if (AllowInvoke(persistent[i]))
                        Call(persistent[i], i < fixedArgs.Length && fixedArgs[i] != null ? fixedArgs[i] : args);
            }
            foreach (Delegate d in Calls.ToArray())
                if (AllowInvoke(d)) Call(d, args);
        }

        static bool AllowInvoke(Delegate d)
        {
            object target = d.Target;
            if (target is Object o) return o != null;
            return true;
        }

        static void Call(Delegate d, object[] args)
        {
            // A void method wired to an event with arguments gets none, as in Unity.
            object[] callArgs = d.Method.GetParameters().Length == 0 ? null : args;
            try { d.DynamicInvoke(callArgs); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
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
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        /// <summary>Host hook: wires a method that receives the event's argument (a dynamic persistent call).</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call, null);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        /// <summary>Host hook: wires a method that receives the event's arguments (a dynamic persistent call).</summary>
        public void AddPersistentListener(UnityAction<T0, T1> call) => AddPersistent(call, null);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        /// <summary>Host hook: wires a method that receives the event's arguments (a dynamic persistent call).</summary>
        public void AddPersistentListener(UnityAction<T0, T1, T2> call) => AddPersistent(call, null);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(new object[] { arg0, arg1, arg2 });
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveCall(call);
        /// <summary>Host hook: wires a method that receives the event's arguments (a dynamic persistent call).</summary>
        public void AddPersistentListener(UnityAction<T0, T1, T2, T3> call) => AddPersistent(call, null);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(new object[] { arg0, arg1, arg2, arg3 });
    }
}
