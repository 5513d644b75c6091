// Stand-in for Unity's coroutine yield types (the engine is not available here): Coroutine, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation/ResourceRequest; Engine resumes the waiting routines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner; internal IEnumerator m_routine; internal string m_method;
        internal bool m_done; internal object m_wait; internal int m_waitKind, m_readyFrame; internal double m_until;
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_done;
        internal float m_progress;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_progress;
        public event Action<AsyncOperation> completed;
        internal void Complete() { if (m_done) return; m_done = true; m_progress = 1f; completed?.Invoke(this); }
    }
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }
}
