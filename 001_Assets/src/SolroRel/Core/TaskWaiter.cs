/*
 * Waits for a group of tasks. Check reports pending while any task is pending; afterwards it
 * reports finished, or failed when a task failed or was aborted and the waiter does not ignore
 * errors (then the caller inspects Tasks itself). Progress is the mean progress of the tasks.
 */
using System.Collections.Generic;

namespace SolroRel.Core
{
    public class TaskWaiter
    {
        private bool _ignoreErrors;
        private List<ITask> _tasks = new List<ITask>();

        /// <param name="ignoreErrors">true：子任务失败也算完成，由调用者逐个检查</param>
        public TaskWaiter(bool ignoreErrors)
        {
            _ignoreErrors = ignoreErrors;
        }

        public List<ITask> Tasks
        {
            get { return _tasks; }
        }

        public void AddTask(ITask task)
        {
            _tasks.Add(task);
        }

        public TaskStatus Check()
        {
            bool failed = false;
            foreach (var task in _tasks)
            {
                var status = task.Status;
                if (status == TaskStatus.TS_PENDING)
                    return TaskStatus.TS_PENDING;
                if (status != TaskStatus.TS_FINISHED)
                    failed = true;
            }
            return failed && !_ignoreErrors ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
        }

        /// <summary>
        /// 0~1，没有任务时为1
        /// </summary>
        public float Progress
        {
            get
            {
                if (_tasks.Count == 0)
                    return 1f;
                float sum = 0f;
                foreach (var task in _tasks)
                {
                    sum += task.Status == TaskStatus.TS_PENDING ? task.Progress : 1f;
                }
                return sum / _tasks.Count;
            }
        }
    }
}
