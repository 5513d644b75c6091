/*
 * Typed task that extends ITask with a Result of type T.
 */
namespace SolroRel.Core
{
    public interface ITask<T> : ITask
    {
        T Result { get; }
    }
}
