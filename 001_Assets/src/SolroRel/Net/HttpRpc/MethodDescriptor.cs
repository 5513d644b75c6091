/*
 * Describes one HTTP RPC method by name, numeric id and HTTP verb, and turns a caller's parameter
 * object into a dictionary of names and values. ValidateParams first runs the subclass hook
 * DoCustomizedValidation. Only if that passes does it reflect over the object's fields, keeping
 * those marked with HttpMemberAttribute. The debug and info helpers and the formatted logging
 * overloads prefix each message with the method name. The logger comes from the constructor or,
 * when none is given, from the HttpRpcManager singleton, so that singleton must be reachable
 * whenever a subclass is constructed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cyvezo.Common;

namespace SolroRel.Net.HttpRpc
{
    public abstract class MethodDescriptor
    {
        private string m_name;
        private short m_id;
        private Method m_method;
        private Logger m_logger;

        /// <summary>
        /// Uses POST and passes no logger, so instances built this way always log through the
        /// HttpRpcManager singleton's logger.
        /// </summary>
        protected MethodDescriptor(string name, short id) : this(name, id, Method.POST) {}
        protected MethodDescriptor(string name, short id, Method method, Logger logger = null)
        {
            m_name = name;
            m_id = id;
            m_method = method;

            m_logger = logger;
            if (m_logger == null)
            {
                m_logger = Singleton<HttpRpcManager>.Instance.Logger;
            }
        }

        public short Id { get { return m_id; } }
        public string Name { get { return m_name; } }
        public Method HttpMethod
        {
            get
            {
                return m_method;
            }
        }

        /// <summary>
        /// When the custom check fails, this returns false and leaves result null; otherwise both
        /// the return value and result come from the reflection pass.
        /// </summary>
        public bool ValidateParams(object parameterObj, out IDictionary<string, object> result)
        {
            result = null;
            
            if (!DoCustomizedValidation(parameterObj))
            {
                return false;
            }

            return _ValidateParams(parameterObj, out result);
        }

        /// <summary>
        /// Subclass hook that runs before field reflection; the default accepts every object,
        /// including null.
        /// </summary>
        protected virtual bool DoCustomizedValidation(object parameterObj)
        {
            return true;
        }

        /// <summary>
        /// A null object gives true with a null result, so callers see success with no parameters
        /// at all.
        /// </summary>
        private bool _ValidateParams(object paramObject, out IDictionary<string, object> result)
        {
            result = null;
            if (paramObject != null)
            {
                result = new Dictionary<string, object>();
                Type structType = paramObject.GetType();

                var fields = ReflectCache.GetFieldsByType(structType);
                
                foreach (var field in fields)
                {
                    // Inherited attributes count too; more than one on a field is treated as a
                    // declaration error and throws instead of returning false.
                    object[] attrs = field.GetCustomAttributes(typeof(HttpMemberAttribute), true);
                    if (attrs != null && attrs.Length > 1)
                    {
                        throw new Exception(
                            string.Format("field:{0}, can have only one HttpMemberAttribute", field.Name));
                    }

                    if(attrs == null || attrs.Length == 0)
                    {
                        continue;
                    }

                    HttpMemberAttribute memAttr = attrs[0] as HttpMemberAttribute;
                    var fieldValue = field.GetValue(paramObject);

                    // A missing or empty attribute name falls back to the field name; for example,
                    // a field userId with no explicit name is sent as userId.
                    string name = memAttr.Name;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = field.Name;
                    }

                    // A required field fails on null and, for strings, also on the empty string;
                    // other values such as 0 or false pass.
                    if (memAttr.Required)
                    {
                        if (fieldValue == null)
                        {
                            LogError("参数验证失败：域名'{0}'的值必须提供", field.Name);
                            return false;
                        }
                        else
                        {
                            if (fieldValue is string && String.IsNullOrEmpty((string)fieldValue))
                            {
                                LogError("参数验证失败：域名'{0}'的值必须提供", field.Name);
                                return false;
                            }
                        }
                    }

                    // If two fields map to the same name, such as an explicit name id and a field
                    // called id, validation fails instead of one value overwriting the other.
                    if(result.ContainsKey(name))
                    {
                        LogError("参数验证失败：发现重复参数名'{0}'", name);
                        return false;
                    }

                    result.Add(name, fieldValue);
                }
            }
            return true;
        }

        
        protected void LogDebug(string msg)
        {
            m_logger.PrintDebug(GetLogContent(msg));
        }
        protected void LogDebug(string format, params object[] args)
        {
            m_logger.PrintDebug(GetLogContent(GeneralUtils.SafeFormat(format, args)));
        }

        protected void LogInfo(string msg)
        {
            m_logger.PrintInfo(GetLogContent(msg));
        }

        protected void LogInfo(string format, params object[] args)
        {
            m_logger.PrintInfo(GetLogContent(GeneralUtils.SafeFormat(format, args)));
        }

        protected void LogWarning(string message)
        {
            m_logger.PrintWarning(message);
        }

        protected void LogWarning(string format, params object[] args)
        {
            m_logger.PrintWarning(GetLogContent(GeneralUtils.SafeFormat(format, args)));
        }

        protected void LogError(string message)
        {
            m_logger.PrintError(message);
        }

        protected void LogError(string format, params object[] args)
        {
            m_logger.PrintError(GetLogContent(GeneralUtils.SafeFormat(format, args)));
        }

        /// <summary>
        /// For the name Login and the message x, this produces HttpRpcMethod:[Login]x.
        /// </summary>
        private string GetLogContent(string message)
        {
            return string.Format("HttpRpcMethod:[{0}]{1}", m_name, message);
        }
    }
}
