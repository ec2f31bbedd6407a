/*
 * Converts local times to Unix millisecond timestamps, and gives the timestamps and text of a
 * day's start and end.
 */
using System;

namespace NordeTec.common.utils
{
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 时间戳：1970-01-01 (UTC) 起的毫秒数
        /// </summary>
        public static long ConvertDateTimeToInt(DateTime time)
        {
            // ToUniversalTime treats Local and Unspecified kinds as local time; the cast drops
            // fractions of a millisecond.
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// 当天开始 (00:00:00) 的时间戳
        /// </summary>
        public static long GetDateStartTimestamp(DateTime time)
        {
            return ConvertDateTimeToInt(time.Date);
        }

        /// <summary>
        /// 当天结束 (23:59:59.999) 的时间戳
        /// </summary>
        public static long GetDateEndTimestamp(DateTime time)
        {
            // The next midnight minus 1 ms is the last millisecond of the day, so "≤ end" includes
            // the whole day.
            return ConvertDateTimeToInt(time.Date.AddDays(1)) - 1;
        }

        /// <summary>
        /// 日期文本：type 1 为当天开始 yyyy-MM-dd 00:00:00，2 为当天结束 yyyy-MM-dd 23:59:59
        /// </summary>
        public static string GetDate(DateTime time, int type)
        {
            // Any type other than 2 gives the start of the day. The clock part is fixed text in
            // the format, not taken from time.
            return time.ToString(type == 2 ? "yyyy-MM-dd 23:59:59" : "yyyy-MM-dd 00:00:00");
        }
    }
}
