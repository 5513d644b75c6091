// Stand-in for Unity's UnityEngine.Component/Behaviour/MonoBehaviour (the engine is not available here):
// components attached to a GameObject; MonoBehaviour life cycle, coroutines and Invoke are run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;
        protected Component() { m_go = Engine.s_ctorGo; }
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_transform;
        internal override string GetName() => m_go != null ? m_go.name : base.GetName();
        internal override void SetName(string v) { if (m_go != null) m_go.name = v; else base.SetName(v); }
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        /// <summary>Hook for the engine stand-in's own components (Camera, AudioSource...) when they become active and
        /// enabled (true) or stop being so (false); only types returning true from EngineTracked get it.</summary>
        internal virtual void OnEngineEnableChanged(bool on) { }
        internal virtual bool EngineTracked => false;
        public bool CompareTag(string t) => m_go.CompareTag(t);
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(string type) => m_go.GetComponent(type);
        public Component[] GetComponents(Type type) => m_go.GetComponents(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_go.GetComponents(results);
        public Component GetComponentInChildren(Type t) => m_go.GetComponentInChildren(t);
        public Component GetComponentInChildren(Type t, bool includeInactive) => m_go.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t) => m_go.GetComponentsInChildren(t);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => m_go.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_go.GetComponentsInChildren(includeInactive, result);
        public void GetComponentsInChildren<T>(List<T> result) => m_go.GetComponentsInChildren(false, result);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public void SendMessage(string m) => m_go.SendMessage(m);
        public void SendMessage(string m, object v) => m_go.SendMessage(m, v);
        public void SendMessage(string m, SendMessageOptions o) => m_go.SendMessage(m, o);
        public void SendMessage(string m, object v, SendMessageOptions o) => m_go.SendMessage(m, v, o);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && m_go != null && m_go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_started, m_enabledCalled;
        [NonSerialized] internal LifeCycle m_lc;
        internal LifeCycle LC => m_lc ??= LifeCycle.Of(GetType());

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = LifeCycle.FindMessage(GetType(), methodName, value != null ? 1 : 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return r == null ? null : Engine.StartCoroutine(this, r, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_routine == routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_method == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }
}
