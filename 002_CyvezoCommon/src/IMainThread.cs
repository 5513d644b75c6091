/*
 * What the app sees of MainThread: coroutines, work queued from other threads and the life-cycle
 * events; plus the small delegate and enum types shared by the framework.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyvezo.Common
{
    public delegate void BoolHandler(bool value);
    public delegate void ScheduledCallback(object userData);
    public delegate IEnumerator CoroutineFunction();
    public delegate IEnumerator CoroutineFunction<T>(T param);
    public delegate void AsyncCallback<T>(AsyncCallResult<T> result);

    public enum Axis { X, Y, Z }

    public enum ApplicationMode { INTERNAL, PUBLIC, CPC }

    public interface IMainThread
    {
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
        void StopCoroutine(IEnumerator routine);
        void Invoke(Action handler);

        event Action OnDoUpdate;
        event Action OnDoApplicationQuit;
        event BoolHandler OnDoApplicationPause;
        event BoolHandler OnDoApplicationFocus;
    }
}
