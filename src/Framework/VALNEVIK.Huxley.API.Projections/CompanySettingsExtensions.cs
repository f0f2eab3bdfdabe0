using System;

namespace VALNEVIK.Huxley.API.Projections
{
    public static class CompanySettingsExtensions
    {
        /// <summary>The first day of the financial year that is the given number of years before the current one.</summary>
        public static DateTime GetStartOfFinancialYear(this ICompanySettingsProjection settings, int yearsBack = 0)
        {
            var year = settings.CurrentFinancialYear - yearsBack;
            return settings.LastMonthInFinancialYear == 12
                ? new DateTime(year, 1, 1)
                : new DateTime(year - 1, settings.LastMonthInFinancialYear + 1, 1);
        }
    }
}
