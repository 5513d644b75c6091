/*
 * One pipeline stage that processes an object with a context and returns a PipelineTask.
 */
namespace SolroRel.Pipeline
{
    // 流水线操作的接口
    public interface IPipeline<TObj, TContext>
    {
        PipelineTask Process(TObj obj, TContext context);
    }
}
