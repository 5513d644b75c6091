/*
 * Pairs an operation state with a message and lets a result be tested directly in conditions. A
 * single shared instance stands for success, with the message OK.
 */
using Cyvezo.Common;


namespace SolroRel.Operations
{
    public class OperationResult
    {
        public OperationResult(OperationState status, string message)
        {
            Status = status;
            Message = message;
        }

        private static OperationResult _succeeded = new OperationResult(OperationState.OS_SUCCEEDED, "OK");

        public static OperationResult Succeeded { get { return _succeeded; } }

        public OperationState Status { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Both succeeded and warning count as true, so if (result) passes for either.
        /// </summary>
        public static bool operator true(OperationResult ret)
        {
            return ret.Status == OperationState.OS_SUCCEEDED || ret.Status == OperationState.OS_WARNING;
        }

        public static bool operator false(OperationResult ret)
        {
            return ret.Status == OperationState.OS_ABORT;
        }

        /// <summary>
        /// Like operator false, this treats only abort as failure, so !result is false for a
        /// warning.
        /// </summary>
        public static bool operator !(OperationResult ret)
        {
            return ret.Status == OperationState.OS_ABORT ? true : false;
        }
    }
}
