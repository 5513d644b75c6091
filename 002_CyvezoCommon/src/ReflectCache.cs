/*
 * Cached reflection lookups: the public instance fields of a type (inherited ones included) and
 * its properties by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cyvezo.Common
{
    public static class ReflectCache
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, Dictionary<string, PropertyInfo>> s_properties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        public static FieldInfo[] GetFieldsByType(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] fields;
                if (!s_fields.TryGetValue(type, out fields))
                {
                    fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                    s_fields[type] = fields;
                }
                return fields;
            }
        }

        public static PropertyInfo GetPropertyByName(Type type, string name)
        {
            lock (s_properties)
            {
                Dictionary<string, PropertyInfo> byName;
                if (!s_properties.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, PropertyInfo>();
                    s_properties[type] = byName;
                }
                PropertyInfo property;
                if (!byName.TryGetValue(name, out property))
                {
                    property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    byName[name] = property;
                }
                return property;
            }
        }
    }
}
