/*
 * The parameter shapes the HTTP request interfaces name. Nothing in the source builds a request
 * through those interfaces, so no member of these types is used and none is written.
 */
namespace SolroRel.Net.Http.Model
{
    public class ParamCollection
    {
    }

    public class MultiPartField
    {
    }
}
