/*
 * Keeps a static name-to-Shader cache in front of Shader.Find, so each name that resolves is
 * looked up only once.
 */
namespace SolroRel.Core
{
    using System.Collections.Generic;
    using UnityEngine;

    public class DynamicShaders
    {

        private static Dictionary<string, Shader> s_shaderDic = new Dictionary<string, Shader>();

        private static List<string> s_shaders = new List<string>();

        public static Shader GetShader(string shaderName)
        {
            if (s_shaderDic.ContainsKey(shaderName))
                return s_shaderDic[shaderName];

            Shader s = Shader.Find(shaderName);
            // A name that is not found is logged and not cached, so later calls for it search
            // again.
            if (s == null)
            {
                Debug.LogErrorFormat("未找到名为'{0}'的Shader对象，请检查名字", shaderName);
                return null;
            }

            s_shaderDic.Add(shaderName, s);

            return s;
        }

        public static void ReplaceUnsupportShader(GameObject go)
        {

        }
    }
}
