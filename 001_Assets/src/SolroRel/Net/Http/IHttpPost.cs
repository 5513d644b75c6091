/*
 * POST request type that exposes its collection of post parameters.
 */
using SolroRel.Net.Http.Model;

namespace SolroRel.Net.Http
{
    public interface IHttpPost : IHttpRequest
    {
        ParamCollection PostParams { get; }
    }
}
