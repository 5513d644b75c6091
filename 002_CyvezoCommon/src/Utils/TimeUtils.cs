/*
 * Time stamps: BinaryStamp is the current local time as a binary DateTime value.
 */
using System;

namespace Cyvezo.Common.Utils
{
    public static class TimeUtils
    {
        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long BinaryStamp()
        {
            return DateTime.Now.ToBinary();
        }

        public static DateTime EpochMillisecondsToDateTime(long milliseconds)
        {
            return s_epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }
    }
}
