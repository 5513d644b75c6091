using System;

namespace SolroRel.Net.HttpRpc
{
    /// <summary>
    /// 标记请求对象中需要发送的域；Name为空时使用域名，Required的域不能为null或空字符串
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class HttpMemberAttribute : Attribute
    {
        public HttpMemberAttribute()
        {
            Required = true;
        }

        public HttpMemberAttribute(string name) : this()
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool Required { get; set; }
    }
}
