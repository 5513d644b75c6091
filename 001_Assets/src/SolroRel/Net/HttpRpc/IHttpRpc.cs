/*
 * JSON-RPC over HTTP, addressed by a short method code, with parameters given as an object or as a
 * name-to-value dictionary. Each call returns whether it was issued. The response goes to the
 * callback together with the caller's userData.
 */
using System.Collections.Generic;

namespace SolroRel.Net.HttpRpc
{
    // 使用Http的Json-rpc服务
    public interface IHttpRpc
    {
        /// <summary>
        /// 调用Http的RPC方法，支持没有参数的方法
        /// </summary>
        /// <returns><c>true</c>, if RPC was called, <c>false</c> on failure.</returns>
        bool Call(short methodCode, object parameters, ResponseCallback callback, object userData = null);
        /// <summary>
        /// Same untyped call, with parameters given as named key/value pairs.
        /// </summary>
        bool Call(short methodCode, IDictionary<string, object> parameters, ResponseCallback callback, object userData = null);

        // 返回类型为泛型的调用
        bool Call<T>(short methodCode, object parameters, ResponseCallback<T> callback, object userData = null) where T : class;
        /// <summary>
        /// Dictionary form of the typed call; T must be a reference type.
        /// </summary>
        bool Call<T>(short methodCode, IDictionary<string, object> parameters, ResponseCallback<T> callback, object userData = null) where T : class;
    }
}
