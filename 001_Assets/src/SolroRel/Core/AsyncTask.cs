/*
 * Two task-state holders, a typed AsyncTask<T> and an untyped AsyncTask, that a background job
 * updates while other threads poll them. Each keeps status, progress, result, message and a state
 * code behind one lock object. This lets Success, Fail, SetState and the setters run on the worker
 * while callers read Status, Progress, Message or GetState elsewhere. A task starts pending with a
 * success error code and ends finished, failed or, for the untyped class, aborted. Success and
 * Fail set progress to 1 together with the final status.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace SolroRel.Core
{
    public class AsyncTask<T> : ITask<T>
    {
        protected float _progress = 0.0f;
        /// <summary>
        /// Starts at success, so HasError is false while the task is still pending. Any other value
        /// comes only from Fail or the status constructor.
        /// </summary>
        protected short _errorCode = TaskResult.SUCCESS_ERRORCODE;
        protected string _msg = null;
        protected T _result;
        /// <summary>
        /// Caller-defined detail code written by SetState and read back by GetState; nothing here
        /// interprets it.
        /// </summary>
        protected short _stateCode = 0;

        /// <summary>
        /// Explicit ITask member, so callers that hold only ITask get the typed result as object.
        /// </summary>
        object ITask.Result
        {
            get
            {
                return _result;
            }
        }

        public AsyncTask() : this(string.Empty) { }

        /// <summary>
        /// Guards the fields of this task. Every locked block only assigns or reads fields and
        /// calls nothing else.
        /// </summary>
        protected object _locker = new object();
        protected TaskStatus _status = TaskStatus.TS_PENDING;
        public AsyncTask(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Builds a task already in the given state, such as finished, or failed with a code.
        /// Progress stays at 0 because only Success and Fail set it to 1.
        /// </summary>
        public AsyncTask(TaskStatus status, short error = TaskResult.SUCCESS_ERRORCODE, string message = null) : this(string.Empty)
        {
            _status = status;
            _errorCode = error;
            _msg = message;
        }
       
        /// <summary>
        /// Virtual and empty, so calling it on a plain AsyncTask&lt;T&gt; leaves status and result
        /// as they were.
        /// </summary>
        public virtual void Abort()
        {

        }

        public virtual void Dispose()
        {

        }

        public void Success(T resultObject)
        {
            // All final fields change in one locked block, so a reader never sees the finished
            // status paired with the old result.
            lock (_locker)
            {
                _result = resultObject;

                _errorCode = TaskResult.SUCCESS_ERRORCODE;
                // Clearing the message also drops any text SetState left there.
                _msg = null; // 这里不要给ResultMessage.SUCCESS，这个值是实质的消息
                _progress = 1;
                _status = TaskStatus.TS_FINISHED;
            }
        }


        public void Fail(short errorCode, string msg = null)
        {
            // Leaves _result as it was, whereas the untyped Fail clears it.
            lock (_locker)
            {
                _errorCode = errorCode;
                _msg = msg;
                _progress = 1;
                _status = TaskStatus.TS_FAILED;
            }
        }

        public bool HasError
        {
            get
            {
                return ErrorCode != TaskResult.SUCCESS_ERRORCODE;
            }
        }

        public TaskStatus GetState(out short stateCode, out string msg)
        {
            stateCode = 0;
            msg = null;
            // The state code and the message are copied under one lock, so the pair always comes
            // from the same SetState, Success or Fail call.
            lock (_locker)
            {
                stateCode = _stateCode;
                msg = _msg;
                if (_status == TaskStatus.TS_PENDING)
                    return _status;
            }

            return _status;
        }

        /// <summary>
        /// 设置任务的状态信息，此方法可共其他线程调用，不会阻塞任务执行过程中的状态变化
        /// </summary>
        /// <param name="stateCode">任务状态编码</param>
        /// <param name="msg">任务状态提示消息</param>
        public void SetState(short stateCode, string msg = null)
        {
            // Shares _msg with Success and Fail: a later Success clears the text and a later Fail
            // replaces it.
            lock (_locker)
            {
                _stateCode = stateCode;
                _msg = msg;
            }
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public TaskStatus Status
        {
            get
            {
                lock (_locker)
                {
                    return _status;
                }
            }
            set
            {
                // Sets only the status; progress, result and error code keep their values.
                lock (_locker)
                {
                    _status = value;              
                }
            }
        }

        /// <summary>
        /// 进度0~1
        /// </summary>
        public float Progress
        {
            get
            {
                lock (_locker)
                {
                    return _progress;
                }
            }
            set
            {
                lock (_locker)
                {
                    _progress = value;
                }
            }
        }

        public short ErrorCode
        {
            get
            {
                return _errorCode;
            }
        }

        public string Message
        {
            get
            {
                lock (_locker)
                {
                    return _msg;
                }

            }
            set
            {
                lock (_locker)
                {
                    this._msg = value;
                }
            }
        }

        /// <summary>
        /// 任务名字，给调试用
        /// </summary>
        public string Name
        {
            // Set only through the constructors; the parameterless one gives an empty string.
            get;
            private set;
        }

        public T Result
        {
            get
            {
                lock (_locker)
                {
                    return _result;
                }
            }
            set
            {
                lock (_locker)
                {
                    _result = value;
                }
            }
        }

    }
    /// <summary>
    /// 异步任务抽象类
    /// 
    /// 任务接口应该包含任务名称
    /// </summary>
    public class AsyncTask : ITask
    {
        protected float _progress = 0.0f;
        protected short _errorCode = TaskResult.SUCCESS_ERRORCODE;
        protected string _msg = null;
        protected object _result;
        protected bool _aborted = false;
        protected short _stateCode = 0;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool _disposed = false;

        public AsyncTask() : this(string.Empty) { }

        protected object _locker = new object();
        protected TaskStatus _status = TaskStatus.TS_PENDING;
        public AsyncTask(string name)
        {
            Name = name;
        }

        public AsyncTask(TaskStatus status, short error = TaskResult.SUCCESS_ERRORCODE, string message = null) : this(string.Empty)
        {
            _status = status;
            _errorCode = error;
            _msg = message;
        }

        /// <summary>
        /// Returns a task already finished with success and the given message, with a null result
        /// and progress 0.
        /// </summary>
        public static ITask GetFinishedTask(string message = null)
        {
            return new AsyncTask(TaskStatus.TS_FINISHED, TaskResult.SUCCESS_ERRORCODE, message);
        }

        /// <summary>
        /// Returns a task already failed with errorCode, so HasError is true unless the code is 0.
        /// </summary>
        public static ITask GetFailedTask(short errorCode, string message = null)
        {
            return new AsyncTask(TaskStatus.TS_FAILED, errorCode, message);
        }


        /// <summary>
        /// 放弃执行
        /// </summary>
        public void Abort()
        {
            lock (_locker)
            {
                // Only a pending task can be aborted. A finished, failed or already aborted task
                // is left as it is, and OnAbort is not called.
                if (_status != TaskStatus.TS_PENDING)
                {
                    return;
                }
                _result = null;
                _progress = 1;
                _status = TaskStatus.TS_ABORT;
                _aborted = true;
            }
            // OnAbort runs after the lock is released, so an override never runs while holding
            // _locker, and other threads can already read TS_ABORT.
            OnAbort();
        }


        protected virtual void OnAbort()
        {
        }

        public void Dispose()
        {
            lock (_locker)
            {
                // The flag is tested and set under the lock, so when two threads call Dispose at
                // once only one reaches OnDispose.
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                _result = null;
            }
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        // 这是Task的结果，只是表明Task执行的情况。
        public void Success(object resultObject = null)
        {
            // Unlike Abort, this does not check the current status, so it can overwrite an aborted
            // or failed state.
            lock (_locker)
            {
                _result = resultObject;

                _errorCode = TaskResult.SUCCESS_ERRORCODE;
                _msg = null; // 这里不要给ResultMessage.SUCCESS，这个值是实质的消息
                _progress = 1;
                _status = TaskStatus.TS_FINISHED;
            }
        }


        public void Fail(short errorCode, string msg = null)
        {
            lock (_locker)
            {
                // Fail clears the result, as Abort does.
                _result = null;
                _errorCode = errorCode;
                _msg = msg;
                _progress = 1;
                _status = TaskStatus.TS_FAILED;
            }
        }

        public bool IsAborted
        {
            get
            {
                return _aborted;
            }
        }

        public bool HasError
        {
            get
            {
                return ErrorCode != TaskResult.SUCCESS_ERRORCODE;
            }
        }

        /// <summary>
        /// 是否挂起
        /// </summary>
        public bool IsPending()
        {
            lock (_locker)
            {
                // Reads the status under the lock, so it agrees with the last Success, Fail, Abort
                // or Status assignment.
                return _status == TaskStatus.TS_PENDING;
            }
        }

        public bool IsPending(out short stateCode)
        {
            stateCode = 0;
            lock (_locker)
            {
                // stateCode is filled only while the task is pending; otherwise it stays 0.
                if (_status == TaskStatus.TS_PENDING)
                {
                    stateCode = _stateCode;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 获得任务的状态信息，此方法可共其他线程调用，不会阻塞任务执行过程中的状态变化
        /// </summary>
        /// <param name="stateCode">任务状态编码</param>
        /// <param name="msg">任务状态提示消息</param>
        /// <returns></returns>
        public TaskStatus GetState(out short stateCode, out string msg)
        {
            stateCode = 0;
            msg = null;
            // State code and message come from one locked snapshot, so they always belong
            // together.
            lock (_locker)
            {
                stateCode = _stateCode;
                msg = _msg;
                if (_status == TaskStatus.TS_PENDING)
                    return _status;
            }

            return _status;
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public TaskStatus Status
        {
            get
            {
                lock (_locker)
                {
                    return _status;
                }
            }
            set
            {
                lock (_locker)
                {
                    _status = value;
                }
            }
        }




        /// <summary>
        /// 进度0~1
        /// </summary>
        public float Progress
        {
            get
            {
                lock (_locker)
                {
                    return _progress;
                }
            }
            set
            {
                // The value is not range-checked; Success, Fail and Abort set it to 1.
                lock (_locker)
                {
                    _progress = value;
                }
            }
        }

        public short ErrorCode
        {
            get
            {
                return _errorCode;
            }
        }

        public string Message
        {
            get
            {
                lock (_locker)
                {
                    return _msg;
                }

            }
            set
            {
                lock (_locker)
                {
                    this._msg = value;
                }
            }
        }

        /// <summary>
        /// 设置任务的状态信息，此方法可共其他线程调用，不会阻塞任务执行过程中的状态变化
        /// </summary>
        /// <param name="stateCode">任务状态编码</param>
        /// <param name="msg">任务状态提示消息</param>
        public void SetState(short stateCode, string msg = null)
        {
            lock (_locker)
            {
                _stateCode = stateCode;
                _msg = msg;
            }
        }

        public object Result
        {
            get
            {
                lock (_locker)
                {
                    return _result;
                }
            }
            set
            {
                // Replacing the result leaves the status unchanged; Success, Fail, Abort and
                // Dispose are the calls that set or clear it together with a state change.
                lock (_locker)
                {
                    _result = value;
                }

            }

        }

        /// <summary>
        /// 任务名字，给调试用
        /// </summary>
        public string Name
        {
            // Set only through the constructors; the parameterless one gives an empty string.
            get;
            private set;
        }

    }
}
