/*
 * Holds the application mode and client version in static fields, so any code can read them
 * without an application instance. ApplicationBase's constructor fills both fields, and Mode
 * starts as INTERNAL.
 */
using UnityEngine;

namespace Cyvezo.Common
{
    public static class AppContext
    {
        private static ApplicationMode s_mode = ApplicationMode.INTERNAL;
        private static int s_clientVersion;

        public static ApplicationMode Mode
        {
            get { return s_mode; }
            set { s_mode = value; }
        }

        public static bool IsInternal
        {
            get { return s_mode == ApplicationMode.INTERNAL; }
        }

        public static bool IsPublic
        {
            get { return s_mode == ApplicationMode.PUBLIC; }
        }

        public static int ClientVersion
        {
            get { return s_clientVersion; }
            set { s_clientVersion = value; }
        }
    }
}
