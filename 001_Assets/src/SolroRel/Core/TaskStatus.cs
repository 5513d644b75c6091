namespace SolroRel.Core
{
    // 任务的执行状态
    public enum TaskStatus : int
    {
        TS_FINISHED = 0, // 已结束
        TS_PENDING = 1,  // 挂起，异步任务未结束，仍在处理中
        TS_FAILED = 2,   // 失败结束
        TS_ABORT = 3     // 被中止
    }
}
