/*
 * Value type and default of every Option. LocalOptions reads stored values back with these types;
 * Options answers the default while an option was never set.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Sys
{
    public static class OptionDataTables
    {
        private class Entry
        {
            public Type type;
            public object defaultValue;
            public Entry(Type t, object d) { type = t; defaultValue = d; }
        }

        private static readonly Dictionary<Option, Entry> s_entries = new Dictionary<Option, Entry>()
        {
            // 休息提醒间隔(分钟)，玩满后强制休息
            { Option.EYE_REST_INTERVAL, new Entry(typeof(int), 20) },
            // 空 = 由配置文件决定语言
            { Option.LOCALE, new Entry(typeof(string), string.Empty) },
            { Option.SOUND, new Entry(typeof(bool), true) },
            { Option.SOUND_VOLUME, new Entry(typeof(float), 1f) },
            { Option.MUSIC, new Entry(typeof(bool), true) },
            { Option.MUSIC_VOLUME, new Entry(typeof(float), 1f) },
            { Option.BACKGROUND_SOUND, new Entry(typeof(bool), true) },
            { Option.HUD, new Entry(typeof(bool), true) },
            { Option.GFX_QUALITY, new Entry(typeof(int), 0) },
            { Option.HAS_SEEN_OP, new Entry(typeof(bool), false) },
            { Option.LAST_SCENE_MODE, new Entry(typeof(int), 0) },
            // TutorialProgress标志位
            { Option.LOCAL_TUTORIAL_PROGRESS, new Entry(typeof(int), 0) },
            { Option.INTRO, new Entry(typeof(bool), false) },
        };

        /// <summary>
        /// null for an option without an entry (INVALID).
        /// </summary>
        public static Type GetType(Option option)
        {
            Entry e;
            return s_entries.TryGetValue(option, out e) ? e.type : null;
        }

        public static object GetDefault(Option option)
        {
            Entry e;
            return s_entries.TryGetValue(option, out e) ? e.defaultValue : null;
        }
    }
}
