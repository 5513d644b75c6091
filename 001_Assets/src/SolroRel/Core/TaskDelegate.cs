/*
 * Task completion callbacks get the sender, the result and optional user data, which defaults to
 * null; the generic variant types the result.
 */
namespace SolroRel.Core
{
    public delegate void TaskDelegate(
        object sender,
        ITaskResult result,
        object userData = null);

    public delegate void TaskDelegate<T>(
        object sender,
        ITaskResult<T> result,
        object userData = null) where T : class;
}
