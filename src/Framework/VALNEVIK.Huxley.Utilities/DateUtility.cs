using System;

namespace VALNEVIK.Huxley.Utilities
{
    public static class DateUtility
    {
        /// <summary>The payroll year of a date: the year in which the Australian financial year (July to June) ends.</summary>
        public static int GetPayrollYear(this DateTime date)
        {
            return date.Month >= 7 ? date.Year + 1 : date.Year;
        }

        /// <summary>The time the services stamp their work with: UTC.</summary>
        public static DateTime NowForServices()
        {
            return DateTime.UtcNow;
        }
    }
}
