/*
 * Localized text tables. A category is one file given by the string source for the current
 * locale; each line is "key<TAB>text" ('#' starts a comment, "\n" in a text is a line break).
 * Get looks a key up in the loaded categories and returns the key itself when none has it.
 */
using System.Collections.Generic;
using System.IO;

namespace Cyvezo.Common
{
    public interface IStringSource
    {
        string GetAssetPath(Locale locale, int category);
        string GetTableName(int category);
    }

    public class Strings : Singleton<Strings>
    {
        private IStringSource m_source;
        private readonly Dictionary<int, Dictionary<string, string>> m_tables = new Dictionary<int, Dictionary<string, string>>();

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_source = param as IStringSource;
        }

        public bool LoadCategory(int category)
        {
            string path = m_source.GetAssetPath(Localization.Current, category);
            if (!File.Exists(path))
            {
                LogWarning("字符串表{0}不存在: {1}", m_source.GetTableName(category), path);
                return false;
            }
            var table = new Dictionary<string, string>();
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = raw.TrimStart('\uFEFF');
                int tab = line.IndexOf('\t');
                if (line.StartsWith("#") || tab <= 0) continue;
                table[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
            }
            m_tables[category] = table;
            return true;
        }

        public void UnloadCategory(int category)
        {
            m_tables.Remove(category);
        }

        public string Get(string key)
        {
            string text;
            foreach (var table in m_tables.Values)
            {
                if (table.TryGetValue(key, out text)) return text;
            }
            LogWarning("未找到字符串: {0}", key);
            return key;
        }
    }
}
