/*
 * GET request type whose parameters are held in a query parameter collection.
 */
using SolroRel.Net.Http.Model;

namespace SolroRel.Net.Http
{
    public interface IHttpGet : IHttpRequest
    {
        /// <summary>
        /// 获取Http query的参数。
        /// </summary>
        ParamCollection QueryParams { get; }
    }
}
