namespace SolroRel.Operations
{
    // Operation的执行返回值，用于处理接下来的流程
    public enum OperationState : int
    {
        OS_SUCCEEDED = 0, // 执行成功
        OS_WARNING = 1,   // 执行有警告信息
        OS_ABORT = 2      // 执行终止
    }
}
