/*
 * Builds the pay-run payload in stages, with every total kept per payroll category id through the
 * private Add. BuildPayRunPayload makes one payee per pay event with that pay's amounts and its
 * year-to-date registers, then maps the business and only the categories in use.
 * AddCurrentDataToPayload then adds unrecorded template amounts to year to date.
 * AddQualifyingEarnings reads the totals the other two leave, so it is called last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>Builds the payload of a pay run: each employee's pay and payroll year to date, by payroll category.</summary>
    public class PayRunPayloadBuilder : IPayRunPayloadBuilder
    {
        private readonly StpPayloadMapper mapper;

        public PayRunPayloadBuilder(StpPayloadMapper mapper)
        {
            this.mapper = mapper;
        }

        public PayRunPayload BuildPayRunPayload(SendPayEventBusinessOperation operation)
        {
            // Uses every pay event of the operation.
            return this.BuildPayRunPayload(operation, operation.PayEvents);
        }

        /// <summary>
        /// The payload of pay events of one pay run: the amounts of each pay (superannuation once, as its expense) and
        /// the employee's registers of the pay's payroll year up to the pay's date.
        /// </summary>
        public PayRunPayload BuildPayRunPayload(SendPayEventBusinessOperation operation, IList<IEmployeePayEvent> payEvents)
        {
            // The first event gives the pay date, pay run id and adjustment flag for the whole
            // payload. With no events the date is today, the id is Guid.Empty and adjustment is
            // false.
            var first = payEvents.FirstOrDefault();
            var payOnDate = first?.EmployeePaymentEvent.DateOccurred ?? DateTime.Today;
            var payees = payEvents.Select(payEvent =>
            {
                var payment = payEvent.EmployeePaymentEvent;
                // This is a linear search through the details for each pay event. An employee
                // without details still gets a payee, with CardId (or 0) as its id and no name.
                var employee = operation.EmployeePayrollDetails.Values.FirstOrDefault(d => d.EmployeeId == payment.CardId);
                var payee = employee == null ? new StpPayee { EmployeeId = payment.CardId.GetValueOrDefault() } : this.mapper.MapEmployee<StpPayee>(employee);
                // Lines without a payroll category, or with a category the operation does not
                // know, are skipped.
                foreach (var line in payment.Lines.Where(l => l.PayrollCategoryId.HasValue && operation.PayrollCategories.ContainsKey(l.PayrollCategoryId.Value)))
                {
                    // A superannuation line counts only on its debit side, so the expense is added
                    // once. For example, a debit of 200 and a credit of 200 to one super category
                    // give Amounts 200, not 400.
                    if (!line.IsCredit || operation.PayrollCategories[line.PayrollCategoryId.Value].Type != PayrollCategoryType.Superannuation)
                    {
                        Add(payee.Amounts, line.PayrollCategoryId.Value, line.Amount);
                    }
                }

                // A null register list counts as empty. Only this employee's registers for the pay
                // date's payroll year, dated on or before that date, are summed.
                foreach (var register in (operation.EmployeePayrollCategoryRegisters ?? new List<IEmployeePayrollCategoryRegistersProjection>())
                    .Where(r => r.EmployeeId == payee.EmployeeId && r.PayrollYear == payOnDate.GetPayrollYear() && r.DateOccurred <= payOnDate))
                {
                    // For example, registers of 1000 and 500 for category 7 give YearToDate[7] =
                    // 1500.
                    Add(payee.YearToDate, register.PayrollCategoryId, register.Amount);
                }

                return payee;
            }).ToList();

            // Ids may repeat, but the list only serves Contains, so each used category appears
            // once; categories no payee touches are left out of the payload.
            var categoryIds = payees.SelectMany(p => p.Amounts.Keys.Concat(p.YearToDate.Keys)).ToList();
            var payload = this.mapper.MapPayload<PayRunPayload>(operation, operation.PayrollCategories.Values.Where(c => categoryIds.Contains(c.Id)));
            payload.PayrunId = first?.PayrunId ?? Guid.Empty;
            payload.PayOnDate = payOnDate;
            payload.IsAdjustment = first?.IsAdjustment ?? false;
            payload.UserId = operation.UserId;
            payload.Username = operation.Username;
            payload.Payees = payees;
            return payload;
        }

        /// <summary>Adds the pays of the templates, which are not recorded yet, to the employees' year-to-date amounts.</summary>
        public void AddCurrentDataToPayload(PayRunPayload payload, IEnumerable<IEmployeePaymentTemplate> employeePaymentTemplates,
            IDictionary<int, IPayrollCategoryProjection> payrollCategories)
        {
            foreach (var template in employeePaymentTemplates)
            {
                var payee = payload.Payees.FirstOrDefault(p => p.EmployeeId == template.EmployeeId);
                // The filter is false for every line when the template's employee has no payee,
                // and lines of categories missing from the given dictionary are skipped too. For
                // example, a payee with YearToDate[5] = 3000 and a template line of 500 on
                // category 5 ends with 3500; a second call would add the 500 again.
                foreach (var line in template.Lines.Where(l => payee != null && payrollCategories.ContainsKey(l.PayrollCategoryId)))
                {
                    Add(payee.YearToDate, line.PayrollCategoryId, line.Amount);
                }
            }
        }

        /// <summary>
        /// Each employee's qualifying earnings: the ordinary-time earnings of the pay (none when suppressed) and of the
        /// year, or the part of the year's that is eligible.
        /// </summary>
        public void AddQualifyingEarnings(PayRunPayload payload, IDictionary<int, IPayrollCategoryProjection> payrollCategories, bool isSuperContributionsCapEnabled,
            IDictionary<int, QualifyingEarningsSuppression> suppressionByEmployeeId)
        {
            // Only categories flagged as ordinary-time earnings in the given dictionary count; the
            // cap flag is just copied onto the payload.
            var ordinaryTimeEarnings = payrollCategories.Values.Where(c => c.IsOrdinaryTimeEarnings).Select(c => c.Id).ToList();
            payload.IsSuperContributionsCapEnabled = isSuperContributionsCapEnabled;
            foreach (var payee in payload.Payees)
            {
                // TryGetValue leaves suppression null for employees missing from the map, and the
                // == true test then treats them as not suppressed.
                suppressionByEmployeeId.TryGetValue(payee.EmployeeId, out var suppression);
                // A suppressed current pay gives 0; otherwise the pay's ordinary-time amounts are
                // summed. For example, Amounts {1: 1000 ordinary, 2: 200 not} give 1000.
                payee.QualifyingEarnings = suppression?.SuppressCurrentPay == true ? 0 : payee.Amounts.Where(a => ordinaryTimeEarnings.Contains(a.Key)).Sum(a => a.Value);
                // A non-null EligibleYtdAmount replaces the summed year to date, even when the
                // current pay is not suppressed; a null one falls back to the sum.
                payee.QualifyingEarningsYtd = suppression?.EligibleYtdAmount ?? payee.YearToDate.Where(a => ordinaryTimeEarnings.Contains(a.Key)).Sum(a => a.Value);
            }
        }

        private static void Add(Dictionary<int, decimal> amounts, int payrollCategoryId, decimal amount)
        {
            // A missing entry starts at the amount itself; an existing one has the amount added to
            // it.
            amounts[payrollCategoryId] = amounts.TryGetValue(payrollCategoryId, out var sum) ? sum + amount : amount;
        }
    }
}
