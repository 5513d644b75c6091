/*
 * HTTP RPC client. The method id only selects a MethodDescriptor (all concrete descriptor classes of
 * this assembly, built at the first call, after SystemVars has set the server address); the
 * descriptor's Name is the full URL and its HttpMethod the verb. The request object's [HttpMember]
 * fields go as form fields (POST) or as the query string (GET): strings as they are, numbers in
 * invariant culture, enums by name, bools as true/false, null values left out. The response body
 * is JSON {"resultCode","resultMsg","resultMap"} read with Newtonsoft.Json. The HTTP exchange runs
 * in the background; the callback always comes on the main thread (MainThread.Instance.Invoke,
 * through Loom). Errors: unknown id MethodNotFound, parameters failing validation or an unreadable
 * response ParamError, no connection or timeout NetworkUnavailable, HTTP status other than 2xx
 * RequestError, anything else Unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Cyvezo.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolroRel.Core;
using SolroRel.Net.HttpRpc.Model;

namespace SolroRel.Net.HttpRpc
{
    public class HttpRpcManager : Singleton<HttpRpcManager>, IHttpRpc
    {
        private static readonly HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };

        private readonly object m_methodsLock = new object();
        private Dictionary<short, MethodDescriptor> m_methods;

        private HttpRpcManager()
        {
            m_logger = new Logger("HttpRpc");
        }

        public Logger Logger
        {
            get { return m_logger; }
        }

        public bool Call(short methodCode, object parameters, ResponseCallback callback, object userData = null)
        {
            return Send<ResponseMsg>(methodCode, parameters, true, null, (error, msg) => { if (callback != null) callback(error, msg, userData); });
        }

        public bool Call(short methodCode, IDictionary<string, object> parameters, ResponseCallback callback, object userData = null)
        {
            return Send<ResponseMsg>(methodCode, null, false, parameters, (error, msg) => { if (callback != null) callback(error, msg, userData); });
        }

        public bool Call<T>(short methodCode, object parameters, ResponseCallback<T> callback, object userData = null) where T : class
        {
            return Send<ResponseMsg<T>>(methodCode, parameters, true, null, (error, msg) => { if (callback != null) callback(error, msg, userData); });
        }

        public bool Call<T>(short methodCode, IDictionary<string, object> parameters, ResponseCallback<T> callback, object userData = null) where T : class
        {
            return Send<ResponseMsg<T>>(methodCode, null, false, parameters, (error, msg) => { if (callback != null) callback(error, msg, userData); });
        }

        private bool Send<TMsg>(short methodCode, object parameters, bool validate, IDictionary<string, object> fields, Action<RpcError, TMsg> deliver) where TMsg : class
        {
            if (MainThread.Instance == null)
            {
                // Loom's own component delivers the results when there is no MainThread.
                Loom loom = Loom.Instance;
            }

            MethodDescriptor method = GetMethod(methodCode);
            if (method == null)
            {
                LogError("RPC方法不存在:id={0}", methodCode);
                Loom.RunOnMainThread(() => deliver(RpcError.MethodNotFound, null));
                return false;
            }

            if (validate)
            {
                bool valid;
                try
                {
                    valid = method.ValidateParams(parameters, out fields);
                }
                catch (Exception ex)
                {
                    LogError("RPC参数验证异常:url={0},ex={1}", method.Name, ex.Message);
                    valid = false;
                }
                if (!valid)
                {
                    Loom.RunOnMainThread(() => deliver(RpcError.ParamError, null));
                    return false;
                }
            }

            var pairs = new List<KeyValuePair<string, string>>();
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    string value = FormatValue(field.Value);
                    if (value != null)
                        pairs.Add(new KeyValuePair<string, string>(field.Key, value));
                }
            }

            Log("RPC请求:id={0},{1} {2}", methodCode, method.HttpMethod, method.Name);
            Task.Run(async () =>
            {
                RpcError error;
                TMsg msg = null;
                string detail = null;
                try
                {
                    var content = new FormUrlEncodedContent(pairs);
                    HttpRequestMessage request;
                    if (method.HttpMethod == Method.GET)
                    {
                        string query = await content.ReadAsStringAsync();
                        string url = method.Name;
                        if (query.Length > 0)
                            url += (url.IndexOf('?') < 0 ? "?" : "&") + query;
                        request = new HttpRequestMessage(HttpMethod.Get, url);
                    }
                    else
                    {
                        request = new HttpRequestMessage(HttpMethod.Post, method.Name) { Content = content };
                    }
                    using (var response = await s_client.SendAsync(request))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = RpcError.RequestError;
                            detail = "HTTP " + (int)response.StatusCode;
                        }
                        else
                        {
                            msg = ParseBody<TMsg>(body);
                            error = msg != null ? RpcError.None : RpcError.ParamError;
                        }
                    }
                }
                catch (HttpRequestException ex)
                {
                    error = RpcError.NetworkUnavailable;
                    detail = ex.Message;
                }
                catch (TaskCanceledException)
                {
                    error = RpcError.NetworkUnavailable;
                    detail = "timeout";
                }
                catch (Exception ex)
                {
                    error = RpcError.Unknown;
                    detail = ex.Message;
                }

                Loom.RunOnMainThread(() =>
                {
                    if (error != RpcError.None)
                        LogError("RPC请求失败:id={0},url={1},error={2},{3}", methodCode, method.Name, error, detail);
                    deliver(error, msg);
                });
            });
            return true;
        }

        private static TMsg ParseBody<TMsg>(string body) where TMsg : class
        {
            TMsg msg;
            try
            {
                msg = JsonConvert.DeserializeObject<TMsg>(body);
            }
            catch (JsonException)
            {
                return null;
            }
            var plain = msg as ResponseMsg;
            if (plain != null && plain.resultMap == null)
            {
                plain.resultMap = new JObject();
            }
            return msg;
        }

        private static string FormatValue(object value)
        {
            if (value == null)
                return null;
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is Enum)
                return value.ToString();
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private MethodDescriptor GetMethod(short id)
        {
            lock (m_methodsLock)
            {
                if (m_methods == null)
                {
                    m_methods = CreateMethodTable();
                }
                MethodDescriptor method;
                m_methods.TryGetValue(id, out method);
                return method;
            }
        }

        private Dictionary<short, MethodDescriptor> CreateMethodTable()
        {
            var table = new Dictionary<short, MethodDescriptor>();
            Type[] types;
            try
            {
                types = typeof(MethodDescriptor).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }
            foreach (var type in types)
            {
                if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(MethodDescriptor)) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var method = (MethodDescriptor)Activator.CreateInstance(type);
                if (table.ContainsKey(method.Id))
                {
                    LogError("RPC方法id重复:id={0},{1}与{2}", method.Id, table[method.Id].GetType().Name, type.Name);
                    continue;
                }
                table.Add(method.Id, method);
            }
            return table;
        }
    }
}
