/*
 * Task outcome carrying a short error code and message; the generic form adds a class-typed
 * Result.
 */
namespace SolroRel.Core
{
    public interface ITaskResult
    {
        short ErrorCode { get; }
        string Msg { get; }
    }

    public interface ITaskResult<T> : ITaskResult where T : class
    {
        T Result { get; }
    }
}
