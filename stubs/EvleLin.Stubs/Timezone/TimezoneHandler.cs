// Stand-in for the maker's time-zone library Vellanex.Timezone: conversions through TimeZoneInfo.
using System;

namespace Vellanex.Timezone
{
    public static class TimezoneHandler
    {
        /// <summary>Local time in the named zone to UTC.</summary>
        public static DateTime ToUTC(string timezoneName, DateTime local)
        {
            if (local == DateTime.MinValue || local == DateTime.MaxValue)
                return DateTime.SpecifyKind(local, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), Find(timezoneName));
        }

        /// <summary>UTC time to local time in the named zone.</summary>
        public static DateTime ToLocal(string timezoneName, DateTime utc)
        {
            if (utc == DateTime.MinValue || utc == DateTime.MaxValue)
                return DateTime.SpecifyKind(utc, DateTimeKind.Unspecified);
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified), Find(timezoneName));
        }

        private static TimeZoneInfo Find(string timezoneName)
        {
            return string.IsNullOrEmpty(timezoneName) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timezoneName);
        }
    }

    public static class WindowsTimeZoneInfo
    {
        /// <summary>The id of the machine's zone.</summary>
        public static string GetLocalTimezoneKey()
        {
            return TimeZoneInfo.Local.Id;
        }
    }
}
