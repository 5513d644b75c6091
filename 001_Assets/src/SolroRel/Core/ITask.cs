using System;

namespace SolroRel.Core
{
    /// <summary>
    /// Base contract for async work: poll Status/Progress, then read Result on success or
    /// ErrorCode/Message on error.
    /// </summary>
    public interface ITask
    {

        /// <summary>
        /// 任务名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 当前任务状态
        /// </summary>
        TaskStatus Status { get; }

        /// <summary>
        /// 获取任务状态详细信息
        /// </summary>
        /// <param name="stateCode">详细状态码</param>
        /// <param name="msg">详细信息(通常是为错误时的错误信息)</param>
        /// <returns>当前任务状态</returns>
        TaskStatus GetState(out short stateCode,out string msg);

        /// <summary>
        /// 设置任务状态编码(不可设置为TERMINATE_STATE_CODE/MAX_SUB_TASK_STATE_CODE)
        /// </summary>
        /// <param name="stateCode">状态编码</param>
        /// <param name="msg">详细信息</param>
        /// <returns></returns>
        void SetState( short stateCode,string msg = null);


        /// <summary>
        /// 返回当前任务完成进度比(0~1之间of float)
        /// </summary>
        float Progress { get; }


        /// <summary>
        /// 表示当前任务是否有错误
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// 获取错误代码，当HasError为true时有意义.
        /// </summary>
        /// <returns></returns>
        short ErrorCode { get; }

        /// <summary>
        /// 获取错误消息
        /// </summary>
        /// <returns></returns>
        string Message { get; }


        /// <summary>
        /// 获取任务返回结果，当前任务成功时有意义
        /// </summary>
        /// <returns></returns>
        object Result { get; }


        /// <summary>
        /// 中断当前任务
        /// </summary>
        void Abort();
        


        /// <summary>
        /// 释放当前任务
        /// </summary>
        void Dispose();


    }
}
