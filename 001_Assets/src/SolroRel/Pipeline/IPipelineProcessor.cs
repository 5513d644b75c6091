/*
 * Processes an object against a set of assemblies and returns a PipelineTask.
 */
using SolroRel.Core;

namespace SolroRel.Pipeline
{
    public interface IPipelineProcessor<TObj, TAssembly>
    {
        PipelineTask Process(TObj obj, TAssembly assemblies);
    }
}
