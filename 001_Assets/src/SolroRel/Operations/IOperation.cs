namespace SolroRel.Operations
{
    // 升级流程中就是Operation
    public interface IOperation
    {
        /// <summary>
        /// 操作的命令符
        /// </summary>
        string Command { get; }

        /// <summary>
        /// Operate创建时的参数
        /// </summary>
        string[] ArgsOfCommand { get; }

        /// <summary>
        /// operate创建时调用，传入命令参数
        /// </summary>
        void OnCreate(string[] args);

        /// <summary>
        /// 执行operator
        /// </summary>
        /// <returns>operator执行状态</returns>
        OperationResult Execute();

        /// <summary>
        /// 撤销operator
        /// </summary>
        /// <returns>operator执行状态</returns>
        OperationResult Undo();

        /// <summary>
        /// operator执行完毕改如何处理
        /// </summary>
        OperationResult OnCompleted();
    }
}
