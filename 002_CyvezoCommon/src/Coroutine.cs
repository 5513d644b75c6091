/*
 * Runs Unity coroutines without needing the caller's own MonoBehaviour. CoroutineRoot supplies a
 * host: MainThread.Instance when it exists, otherwise a new GameObject carrying CoroutineMono,
 * whose destruction clears the cached host so the next request builds another. SequenceCoroutine
 * and its one-parameter variant collect coroutine functions in a multicast delegate. When started,
 * they run the functions one after another, each to completion, then raise OnFinish, using the
 * MonoBehaviour given to the constructor or CoroutineRoot when none was given.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Cyvezo.Common
{
    public class Scheduler
    {
        public Scheduler()
        {
        }
    }

    class CoroutineMono : MonoBehaviour
    {
        void OnDestroy()
        {
            // Lets CoroutineRoot.Root see that the host is gone and create a fresh one.
            CoroutineRoot._root = null;
        }
    }

    static class CoroutineRoot
    {
        internal static MonoBehaviour _root;
        public static MonoBehaviour Root
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null here.
                if (_root == null) {
                    if (MainThread.Instance != null)
                    {
                        _root = MainThread.Instance as MonoBehaviour;
                        CyvezoDebug.Log("CoroutineRoot使用MainThread.Instance");
                    }
                    else
                    {
                        GameObject go = new GameObject("CoroutineRoot");
                        go.transform.position = new Vector3(9999, 9999, 9999);
                        CoroutineMono mono = go.AddComponent<CoroutineMono>();
                        _root = mono;
                        CyvezoDebug.Log("CoroutineRoot使用CoroutineMono");
                    }
                }
                return _root;
            }
        }
    }

    public class SequenceCoroutine
    {
        private MonoBehaviour mMono;
        private System.Collections.IEnumerator mCoroutine;

        /// <summary>
        /// Multicast delegate whose invocation order follows Add order; removing the last function
        /// sets it back to null.
        /// </summary>
        private CoroutineFunction mFuncs;
        public event System.Action OnFinish;

        public SequenceCoroutine()
        {
        }
        public SequenceCoroutine(MonoBehaviour mono)
        {
            mMono = mono;
        }

        public void Add(CoroutineFunction func)
        {
            if (mFuncs == null)
            {
                mFuncs = new CoroutineFunction(func);
            }
            else
            {
                mFuncs += func;
            }
        }
        public void Remove(CoroutineFunction func)
        {
            if (mFuncs == null)
                return;
            // If the function was added more than once, delegate removal takes out its most
            // recently added occurrence.
            mFuncs -= func;
        }

        public void Start()
        {
            // Stopping first means a second Start restarts the sequence from its first function
            // instead of running two copies.
            Stop();
            StartCoroutine(mCoroutine=mainCoroutine());
        }
        public Coroutine Start2()
        {
            Stop();
            // Returns the Unity Coroutine so a caller can yield on it to wait for the whole
            // sequence and OnFinish.
            return StartCoroutine(mCoroutine =mainCoroutine());
        }

        public void Stop()
        {
            if (mCoroutine != null)
            {
                // Stops only the outer sequence; a function's coroutine that was already started
                // separately keeps running.
                GetMono().StopCoroutine(mCoroutine);
                mCoroutine = null;
            }
        }

        private MonoBehaviour GetMono()
        {
            if (mMono!=null)
                return mMono;
            return CoroutineRoot.Root;
        }
        private Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return GetMono().StartCoroutine(routine);
        }

        private System.Collections.IEnumerator mainCoroutine()
        {
            if (mFuncs != null)
            {
                // The list is taken once at start, so Add or Remove during a run affects only
                // later runs.
                Delegate[] CoroutineFuncs = mFuncs.GetInvocationList();

                foreach (var inv in CoroutineFuncs)
                {
                    CoroutineFunction func = (CoroutineFunction)inv;
                    if (func != null)
                    {
                        // Yielding on the started coroutine waits for it to finish before the next
                        // function begins.
                        yield return StartCoroutine(func());
                    }
                }
            }

            // Also raised when no functions were added.
            if (OnFinish != null)
                OnFinish();
        }
    }

    /// <summary>
    /// The same sequence runner, except that every function receives the value passed to Start or
    /// Start2.
    /// </summary>
    public class SequenceCoroutine<T>
    {
        private MonoBehaviour mMono;
        private System.Collections.IEnumerator mCoroutine;

        private CoroutineFunction<T> mFuncs;
        public event System.Action OnFinish;

        public SequenceCoroutine()
        {
        }
        public SequenceCoroutine(MonoBehaviour mono)
        {
            mMono = mono;
        }

        public void Add(CoroutineFunction<T> func)
        {
            if (mFuncs == null)
            {
                mFuncs = new CoroutineFunction<T>(func);
            }
            else
            {
                mFuncs += func;
            }
        }
        public void Remove(CoroutineFunction<T> func)
        {
            if (mFuncs == null)
                return;
            mFuncs -= func;
        }

        public void Start(T paramValue)
        {
            Stop();
            StartCoroutine(mCoroutine = mainCoroutine(paramValue));
        }
        public Coroutine Start2(T paramValue)
        {
            Stop();
            return StartCoroutine(mCoroutine = mainCoroutine(paramValue));
        }

        public void Stop()
        {
            if (mCoroutine != null)
            {
                GetMono().StopCoroutine(mCoroutine);
                mCoroutine = null;
            }
        }

        private MonoBehaviour GetMono()
        {
            if (mMono!=null)
                return mMono;
            return CoroutineRoot.Root;
        }
        private Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return GetMono().StartCoroutine(routine);
        }

        /// <summary>
        /// paramValue is captured per run, so every function in one run gets the same value.
        /// </summary>
        private System.Collections.IEnumerator mainCoroutine(T paramValue)
        {
            if (mFuncs != null)
            {
                Delegate[] CoroutineFuncs = mFuncs.GetInvocationList();

                foreach (var inv in CoroutineFuncs)
                {
                    CoroutineFunction<T> func = (CoroutineFunction<T>)inv;
                    if (func != null)
                        yield return StartCoroutine(func(paramValue));
                }
            }

            if (OnFinish != null)
                OnFinish();
        }
    }
}
