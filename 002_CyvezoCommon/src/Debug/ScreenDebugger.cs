/*
 * On-screen log used by the test entries: keeps the last lines the loggers send it and draws them
 * with IMGUI labels.
 */
using System.Collections.Generic;
using Cyvezo.Common.Debug;
using UnityEngine;

namespace Cyvezo.Common
{
    public class ScreenDebugger : MonoSingleton<ScreenDebugger>, IScreenDebugger
    {
        public int m_maxLines = 20;
        private readonly List<string> m_lines = new List<string>();

        public void Print(LogLevel level, string text)
        {
            lock (m_lines)
            {
                m_lines.Add(text);
                if (m_lines.Count > m_maxLines) m_lines.RemoveAt(0);
            }
        }

        void OnGUI()
        {
            lock (m_lines)
            {
                foreach (var line in m_lines) GUILayout.Label(line);
            }
        }
    }
}
