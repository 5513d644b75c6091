/*
 * Adds a typed Result to TaskResult; a new instance still starts failed.
 */
namespace SolroRel.Core
{
    public class TaskResult<T> : TaskResult, ITaskResult<T> where T : class
    {
        public TaskResult() : base()
        {

        }

        public T Result
        {
            get;
            set;
        }
    }
}
