using Cyvezo.Common;

namespace SolroRel.Net.Http
{
    // Http请求接口
    public interface IHttpRequest
    {
        /// <summary>
        /// 发请求，返回text
        /// </summary>
        void RequestAsync(string uri, AsyncCallback<string> callback);

        /// <summary>
        /// 发请求，返回Json对象
        /// </summary>
        void RequestAsync(string uri, AsyncCallback<Newtonsoft.Json.Linq.JObject> callback);

        /// <summary>
        /// 中止请求
        /// </summary>
        void Stop();
    }
}
