/*
 * Queues parameters for a handler, each one valid for a fixed number of seconds after it is put.
 * Execute discards expired entries at the head of the queue and runs the handler on the oldest
 * live one. It removes that entry only if the handler returns true, so a failed entry is retried
 * on the next call until it expires.
 */
using System;
using System.Collections.Generic;

namespace Cyvezo.Common
{
    public class CachedInstruction
    {
        public delegate bool ExecuteHanlder(object param);
        private class Data
        {
            public float invalidTime;
            public object param;
        }

        private bool mCached=false;
        private float mKeepSeconds;
        private ExecuteHanlder mHandler;
        private Queue<Data> mQueue;

        public CachedInstruction(float keepSeconds, ExecuteHanlder handler)
        {
            // A null handler throws here, so Execute can call it without a check.
            if (handler == null)
                throw new Exception("必须有指令的执行代理");

            mCached = false;
            mKeepSeconds = keepSeconds;
            mHandler = handler;
            mQueue = new Queue<Data>();
        }

        public void Put(object param)
        {
            mCached = true;

            // Example: keepSeconds 2 and a Put at realtime 5.0 give an invalidTime of 7.0; Execute
            // at 7.0 still runs the entry, while at 7.1 it drops it, because the test is strictly
            // greater.
            Data data = new Data
            {
                invalidTime = UnityEngine.Time.realtimeSinceStartup + mKeepSeconds,
                param = param
            };
            mQueue.Enqueue(data);
        }

        public bool Cached
        {
            get { return mCached; }
        }

        public bool Execute()
        {
            //只执行最先进指令，若执行失败则返回false
            if (!mCached)
                return false;

            float curTime = UnityEngine.Time.realtimeSinceStartup;
            Data data = null;
            while (mQueue.Count > 0)
            {
                data = mQueue.Peek();
                float invalidTime = data.invalidTime;
                if (curTime > invalidTime)
                {
                    mQueue.Dequeue();
                }
                else
                {
                    break;
                }
            }

            if (mQueue.Count == 0)
            {
                // Every queued entry had expired, so Cached turns false.
                mCached = false;
                return false;
            }
            bool execed = mHandler(data.param);
            if (execed)
            {
               mQueue.Dequeue();
               if (mQueue.Count == 0)
                   mCached = false;
                return true;
            }
            return false;
        }

        public void Clear()
        {
            mCached = false;
            mQueue.Clear();
        }
    }
}
