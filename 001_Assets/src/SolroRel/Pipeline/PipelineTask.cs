/*
 * The task a pipeline step returns. No pipeline is built in the source, so it adds nothing to the
 * task it is.
 */
using SolroRel.Core;

namespace SolroRel.Pipeline
{
    public class PipelineTask : AsyncTask
    {
    }
}
