using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.PayrollEngine.Utility
{
    public static class PayrollUtility
    {
        /// <summary>
        /// Moves the superannuation guarantee categories calculated at the ATO rate of the current year (a percentage
        /// of the ordinary-time earnings that the gross wages category stands for) to the next year's rate; returns
        /// the categories it changed.
        /// </summary>
        public static List<IPayrollCategoryProjection> SuperGuaranteeCalculationBasisMigration(List<IPayrollCategoryProjection> payrollCategories,
            int defaultGrossWagesCategoryId, decimal sgRateCurrentYear, decimal sgRateNextYear)
        {
            var migrated = payrollCategories
                .Where(c => c.Type == PayrollCategoryType.Superannuation && c.Id != defaultGrossWagesCategoryId && c.CalculationBasis == sgRateCurrentYear)
                .ToList();
            migrated.ForEach(c => c.CalculationBasis = sgRateNextYear);
            return migrated;
        }

        /// <summary>
        /// The PAYG amount to withhold from a pay (ATO Schedule 1): the weekly formula y = a * x - b on the weekly
        /// earnings without cents plus 99 cents, rounded to the dollar; a fortnightly pay withholds twice the amount
        /// of half its earnings, a monthly pay 13/3 of the amount of 3/13 of its earnings (33 cents counting as 34).
        /// </summary>
        public static decimal GetPaygWithholding(ITaxTableProjection taxTable, decimal grossPay, PayFrequency payFrequency)
        {
            switch (payFrequency)
            {
                case PayFrequency.Fortnightly:
                    return 2 * GetWeeklyWithholding(taxTable, grossPay / 2);
                case PayFrequency.Monthly:
                    var earnings = grossPay - decimal.Truncate(grossPay) == 0.33m ? grossPay + 0.01m : grossPay;
                    return Math.Round(GetWeeklyWithholding(taxTable, earnings * 3 / 13) * 13 / 3, 0, MidpointRounding.AwayFromZero);
                default:
                    return GetWeeklyWithholding(taxTable, grossPay);
            }
        }

        private static decimal GetWeeklyWithholding(ITaxTableProjection taxTable, decimal weeklyEarnings)
        {
            var x = decimal.Truncate(weeklyEarnings) + 0.99m;
            var coefficient = taxTable.Coefficients.First(c => c.WeeklyEarningsLessThan == null || x < c.WeeklyEarningsLessThan);
            return Math.Max(0, Math.Round(coefficient.A * x - coefficient.B, 0, MidpointRounding.AwayFromZero));
        }
    }
}
