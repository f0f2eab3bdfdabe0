/*
 * Turns a pay run's employees into two things: the criteria for reading their earlier qualifying
 * earnings, and a suppression decision for each employee paid. Both public methods call
 * EligibleFromInPayrollYear with the same inputs, so the employees named in the criteria are the
 * ones that later get a year-to-date amount. The second method sums only the historical rows it is
 * given, so its year-to-date amounts cover no more than those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>
    /// Decides by the rule whose qualifying earnings of a pay run are left out, and for the employees whose earnings
    /// began to qualify in the payroll year, which earnings of the year count: those paid since then.
    /// </summary>
    public class QualifyingEarningsSuppressionDecisionBuilder : IQualifyingEarningsSuppressionDecisionBuilder
    {
        /// <summary>
        /// Supplies both the date an employee's earnings begin to qualify and the decision for each
        /// single pay.
        /// </summary>
        private readonly IQualifyingEarningsSuppressionRule rule;

        public QualifyingEarningsSuppressionDecisionBuilder(IQualifyingEarningsSuppressionRule rule)
        {
            this.rule = rule;
        }

        public HistoricalQualifyingEarningsCriteria BuildHistoricalQualifyingEarningsCriteria(IList<IEmployeePayEvent> payEvents,
            IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails, IDictionary<int, IPayrollCategoryProjection> payrollCategories, DateTime paymentDate)
        {
            // Holds only the employees whose rule date falls after the start of the payroll year
            // and on or before the payment date.
            var eligibleFrom = this.EligibleFromInPayrollYear(payEvents, employeePayrollDetails, paymentDate);
            // ShouldQuery is false when no employee qualifies. DefaultIfEmpty stops Min from
            // throwing on an empty set, so FromDate then equals paymentDate. For example, dates of
            // 1 Sep and 15 Nov with a payment on 1 Dec give FromDate 1 Sep and ToDate 1 Dec. Only
            // ordinary time earnings categories are queried.
            return new HistoricalQualifyingEarningsCriteria
            {
                ShouldQuery = eligibleFrom.Count > 0,
                EighteenthBirthdayByEmployeeId = eligibleFrom,
                PayrollCategoryIds = payrollCategories.Values.Where(c => c.IsOrdinaryTimeEarnings).Select(c => c.Id).ToList(),
                FromDate = eligibleFrom.Values.DefaultIfEmpty(paymentDate).Min(),
                ToDate = paymentDate
            };
        }

        public IDictionary<int, QualifyingEarningsSuppression> BuildSuppressQualifyingEarningsByEmployeeId(IList<IEmployeePayEvent> payEvents,
            IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails, IDictionary<int, IPayrollCategoryProjection> payrollCategories, DateTime paymentDate,
            IEnumerable<IHistoricalQualifyingEarningsProjection> historicalQualifyingEarnings)
        {
            var eligibleFrom = this.EligibleFromInPayrollYear(payEvents, employeePayrollDetails, paymentDate);
            var result = new Dictionary<int, QualifyingEarningsSuppression>();
            foreach (var payEvent in payEvents)
            {
                // Matches the detail's EmployeeId to the payment's CardId by scanning the values,
                // not by dictionary key. A pay event with no matching detail gets no entry.
                var employee = employeePayrollDetails.Values.FirstOrDefault(d => d.EmployeeId == payEvent.EmployeePaymentEvent.CardId);
                if (employee != null)
                {
                    // Indexing rather than Add means a second pay event for the same employee
                    // overwrites the first.
                    result[employee.EmployeeId] = new QualifyingEarningsSuppression
                    {
                        SuppressCurrentPay = this.rule.SuppressCurrentPay(employee, payEvent.EmployeePaymentEvent, paymentDate),
                        EligibleYtdAmount = eligibleFrom.TryGetValue(employee.EmployeeId, out var eligibleSince)
                            ? historicalQualifyingEarnings.Where(h => h.EmployeeId == employee.EmployeeId && h.DateOccurred >= eligibleSince).Sum(h => h.Amount)
                            : (decimal?)null
                    };
                }
            }

            return result;
        }

        /// <summary>The employees of the pay events whose earnings began to qualify in the payment date's payroll year, by the rule's date.</summary>
        private IDictionary<int, DateTime> EligibleFromInPayrollYear(IList<IEmployeePayEvent> payEvents, IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails,
            DateTime paymentDate)
        {
            // The year starts on 1 July of the year before the one GetPayrollYear returns. Because
            // the filter below uses >, a date falling exactly on that 1 July is left out.
            var startOfPayrollYear = new DateTime(paymentDate.GetPayrollYear() - 1, 7, 1);
            var cardIds = payEvents.Select(e => e.EmployeePaymentEvent.CardId).ToList();
            // A null rule date makes both lifted comparisons false, so employees without a date of
            // birth drop out. GroupBy with First keeps one date for each employee, so ToDictionary
            // never meets a duplicate key.
            return employeePayrollDetails.Values
                .Where(d => cardIds.Contains(d.EmployeeId))
                .Select(d => (d.EmployeeId, From: this.rule.EligibleFrom(d)))
                .Where(e => e.From > startOfPayrollYear && e.From <= paymentDate)
                .GroupBy(e => e.EmployeeId)
                .ToDictionary(g => g.Key, g => g.First().From.Value);
        }
    }
}
