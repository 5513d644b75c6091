/*
 * A sectioned settings file: "[Section]" lines open a section, "key = value" lines belong to it,
 * lines starting with ';' or '#' are comments. Get("Section.key", default) looks a value up.
 */
using System.Collections.Generic;
using System.Text;

namespace Cyvezo.Common.Files
{
    public class ConfigFile
    {
        public class Line
        {
            public string m_sectionName;
            public string m_lineKey;
            public string m_value;
        }

        public delegate void LoadCallback(ConfigFile file, bool success);

        private readonly List<Line> m_lines = new List<Line>();

        public ConfigFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Reads and parses the file; a local file reports before this returns.
        /// </summary>
        public void LightLoad(string path, LoadCallback callback)
        {
            Path = path;
            FileReader.Read(path, (reader, success, userData) =>
            {
                if (success) Parse(Encoding.UTF8.GetString(reader.Bytes));
                if (callback != null) callback(this, success);
            });
        }

        private void Parse(string text)
        {
            m_lines.Clear();
            string section = null;
            foreach (var raw in text.Split('\n'))
            {
                string line = raw.Trim().TrimStart('\uFEFF');
                if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                m_lines.Add(new Line
                {
                    m_sectionName = section,
                    m_lineKey = line.Substring(0, eq).Trim(),
                    m_value = line.Substring(eq + 1).Trim(),
                });
            }
        }

        public List<Line> GetLines()
        {
            return m_lines;
        }

        /// <summary>key is "Section.key"; the last matching line wins.</summary>
        public string Get(string key, string defaultValue)
        {
            string result = defaultValue;
            foreach (var line in m_lines)
            {
                if (key == (line.m_sectionName == null ? line.m_lineKey : line.m_sectionName + "." + line.m_lineKey))
                    result = line.m_value;
            }
            return result;
        }

        public void Clear()
        {
            m_lines.Clear();
        }
    }
}
