using System;

namespace Gravity
{
    public static class TimeUtility
    {
        /// <summary>
        /// Local time of the device.
        /// </summary>
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        public static bool IsSameDay(DateTime a, DateTime b)
        {
            return a.Date == b.Date;
        }

        /// <summary>
        /// Whether a time of day lies in [start, end); a start later than the end crosses midnight,
        /// so 22:00 to 06:00 holds 23:00 and 01:00. Equal start and end make an empty span.
        /// </summary>
        public static bool IsInTimeSpan(TimeSpan now, TimeSpan start, TimeSpan end)
        {
            if (start <= end)
            {
                return now >= start && now < end;
            }
            return now >= start || now < end;
        }
    }
}
