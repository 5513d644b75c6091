/*
 * Result object for a task, carrying an error code and a message; code 0 means success and -1 is
 * the default failure. Static factories build the results. The plain success and the default
 * failure are shared instances, created once in the static constructor. Every generic result, and
 * every failure with a code or message, is a new object.
 */
using UnityEngine;

namespace SolroRel.Core
{
    public class TaskResult : ITaskResult
    {
        public const short UNDEFINED_ERROR = -1;
        public const short SUCCESS_ERRORCODE = 0;      

        /// <summary>
        /// Every caller that gets one of these shares it, and ErrorCode and Msg have public
        /// setters, so changing one changes it for all.
        /// </summary>
        private static TaskResult s_success;
        private static TaskResult s_fail;

        /// <summary>
        /// A result made with new counts as failed until ErrorCode is set to SUCCESS_ERRORCODE.
        /// </summary>
        public TaskResult()
        {
            ErrorCode = UNDEFINED_ERROR;
        }
     

        static TaskResult()
        {
            s_success = new TaskResult() { ErrorCode = SUCCESS_ERRORCODE};
            s_fail = new TaskResult() { ErrorCode = UNDEFINED_ERROR };
        }

        public static TaskResult Fail(short errorCode = UNDEFINED_ERROR, string msg = null) 
        {
            if (errorCode == UNDEFINED_ERROR && msg == null)
                return s_fail;
            return new TaskResult() { ErrorCode = errorCode, Msg = msg };
        }

        /// <summary>
        /// 为泛型失败结果专用方法,错误码默认是失败
        /// </summary>
        public static TaskResult<T> Fail<T>(short errorCode = UNDEFINED_ERROR, string msg = null) where T : class
        {
            var taskResult = new TaskResult<T>();
            taskResult.ErrorCode = errorCode;
            taskResult.Msg = msg;
            return taskResult;
        }

        /// <summary>
        /// 为泛型成功结果专用方法,需要传入具体T值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result"></param>
        /// <returns></returns>
        public static TaskResult<T> Success<T>(T result = null) where T : class
        {
            var taskResult = new TaskResult<T>();
            taskResult.Result = result;
            taskResult.ErrorCode = SUCCESS_ERRORCODE;
            return taskResult;
        }

        public static TaskResult Success()
        {
            return s_success;
        }

        public short ErrorCode
        {
            get;
            set;
        }

        public string Msg
        {
            get;
            set;
        }
        
    }
}
