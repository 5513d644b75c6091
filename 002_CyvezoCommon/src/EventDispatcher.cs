/*
 * Global event bus keyed by strings. Listeners of one key share one delegate type (no argument,
 * one or two arguments); a trigger calls the listeners registered at that moment.
 */
using System;
using System.Collections.Generic;

namespace Cyvezo.Common
{
    public static class EventDispatcher
    {
        private static readonly Dictionary<string, Delegate> s_events = new Dictionary<string, Delegate>();

        public static void AddEventListener(string key, Action handler)
        {
            Add(key, handler);
        }
        public static void AddEventListener<T>(string key, Action<T> handler)
        {
            Add(key, handler);
        }
        public static void AddEventListener<T1, T2>(string key, Action<T1, T2> handler)
        {
            Add(key, handler);
        }

        public static void RemoveEventListener(string key, Action handler)
        {
            Remove(key, handler);
        }
        public static void RemoveEventListener<T>(string key, Action<T> handler)
        {
            Remove(key, handler);
        }
        public static void RemoveEventListener<T1, T2>(string key, Action<T1, T2> handler)
        {
            Remove(key, handler);
        }

        public static void TriggerEvent(string key)
        {
            var d = Get<Action>(key);
            if (d != null)
            {
                d();
            }
        }

        public static void TriggerEvent<T>(string key, T arg)
        {
            var d = Get<Action<T>>(key);
            if (d != null)
            {
                d(arg);
            }
        }

        public static void TriggerEvent<T1, T2>(string key, T1 arg1, T2 arg2)
        {
            var d = Get<Action<T1, T2>>(key);
            if (d != null)
            {
                d(arg1, arg2);
            }
        }

        private static void Add(string key, Delegate handler)
        {
            Delegate d;
            if (s_events.TryGetValue(key, out d) && d != null && d.GetType() != handler.GetType())
            {
                CyvezoDebug.LogError("EventDispatcher: 事件'{0}'的监听类型不一致: {1} / {2}", key, d.GetType(), handler.GetType());
                return;
            }
            s_events[key] = Delegate.Combine(d, handler);
        }

        private static void Remove(string key, Delegate handler)
        {
            Delegate d;
            if (!s_events.TryGetValue(key, out d))
            {
                return;
            }
            d = Delegate.Remove(d, handler);
            if (d == null)
            {
                s_events.Remove(key);
            }
            else
            {
                s_events[key] = d;
            }
        }

        private static T Get<T>(string key) where T : class
        {
            Delegate d;
            if (!s_events.TryGetValue(key, out d))
            {
                return null;
            }
            var typed = d as T;
            if (typed == null)
            {
                CyvezoDebug.LogError("EventDispatcher: 事件'{0}'的参数类型不一致: {1} / {2}", key, d.GetType(), typeof(T));
            }
            return typed;
        }
    }
}
