/*
 * Prepares pay runs from scoped payroll data. It fills in missing parameters, picks the employees
 * to pay, opens the run under a RootPayRunOperation and sums timesheet hours into a scoped value.
 * Defaults for the filter and pay frequency come from the company properties that
 * EmployeePaymentEventService.ProcessEmployeePayments writes. The static GetEmployeesToPay serves
 * both for the employee id list and for the detail operations, so both see the same filter and
 * frequency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class PayRunService
    {
        /// <summary>Payroll is ready (Equalize) when it has its settings and tax tables.</summary>
        public PayrollSetupStatus CheckPayrollLoaded(Tree<IBusinessOperation> tree)
        {
            if (tree.GetPayrollSettings() == null)
            {
                return PayrollSetupStatus.NotSetUp;
            }

            // A null tax table collection counts as not loaded, because the null-conditional Count
            // makes the comparison false.
            return tree.GetTaxTables()?.Count > 0 ? PayrollSetupStatus.Equalize : PayrollSetupStatus.TaxTablesNotLoaded;
        }

        /// <summary>
        /// Completes the parameters: the last pay run's filter and pay frequency when they are not given, the pay
        /// period that ends on the payment date, and the employees to pay.
        /// </summary>
        public IPayRunParameters InitializePayRunParameters(Tree<IBusinessOperation> tree, IPayRunParameters parameters)
        {
            if (parameters.Filter == null)
            {
                parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
                // A missing value, or any value other than exactly "True", gives false.
                parameters.Filter.MultipleEmployees = GetLastUsed(tree, KnownCompanyProperty.MultipleEmployees) == bool.TrueString;
            }

            // The frequency is written back so that later steps, including GetEmployeesToPay, see
            // a concrete value.
            var payFrequency = GetPayFrequency(tree, parameters);
            parameters.PayFrequency = payFrequency;
            if (parameters.PayPeriodEnd == default(DateTime))
            {
                parameters.PayPeriodEnd = parameters.PaymentDate.Date;
            }

            if (parameters.PayPeriodStart == default(DateTime))
            {
                // Periods include both ends. Fortnightly starts 13 days before the end; weekly,
                // and any frequency other than monthly or fortnightly, starts 6 days before.
                // Monthly starts the day after the same day a month earlier, so an end on the 15th
                // gives a start on the 16th of the previous month.
                parameters.PayPeriodStart = payFrequency == PayFrequency.Monthly
                    ? parameters.PayPeriodEnd.AddMonths(-1).AddDays(1)
                    : parameters.PayPeriodEnd.AddDays(payFrequency == PayFrequency.Fortnightly ? -13 : -6);
            }

            parameters.EmployeeIds = GetEmployeesToPay(tree, parameters).Select(d => d.EmployeeId).ToList();
            return parameters;
        }

        /// <summary>Adds the new pay run, its parameters and the employees it pays under a RootPayRunOperation.</summary>
        public Tree<IBusinessOperation> InitializePayRun(Tree<IBusinessOperation> tree, IPayRunParameters parameters)
        {
            // Completing the parameters first also guarantees that PayFrequency has a value for
            // the .Value read below.
            parameters = this.InitializePayRunParameters(tree, parameters);
            var payRun = ARLiveDynamicType<IPayRun>.NewInstance();
            payRun.PaymentDate = parameters.PaymentDate;
            payRun.PayPeriodStart = parameters.PayPeriodStart;
            payRun.PayPeriodEnd = parameters.PayPeriodEnd;
            payRun.PayFrequency = parameters.PayFrequency.Value;

            // The run, its parameters and each employee's payroll detail are children of one root
            // node; the method returns the tree, not that root.
            var root = tree.AddChild(new RootPayRunOperation());
            root.AddChild(new PayRunOperation(payRun));
            root.AddChild(new PayRunParametersOperation(parameters));
            foreach (var employeePayrollDetail in GetEmployeesToPay(tree, parameters))
            {
                root.AddChild(new EmployeePayrollDetailOperation(employeePayrollDetail));
            }

            return tree;
        }

        /// <summary>Sums the hours of the pay period's timesheets and activity slips of the employees to pay, by employee and payroll category.</summary>
        public Tree<IBusinessOperation> LoadTimesheets(Tree<IBusinessOperation> tree, IPayRunParameters parameters)
        {
            var employeeIds = GetEmployeesToPay(tree, parameters).Select(d => d.EmployeeId).ToList();
            // A missing timesheet or activity slip value counts as an empty list; entries are
            // taken as the scope holds them.
            var timesheets = tree.GetScopedValue<string, List<ITimesheetEntryProjection>>("PayrollTimesheet", false) ?? new List<ITimesheetEntryProjection>();
            var activitySlips = tree.GetScopedValue<string, IList<IActivitySlipProjection>>("PayrollActivitySlip", false) ?? new List<IActivitySlipProjection>();
            // Timesheets and activity slips are merged before grouping, so 5 timesheet hours and 3
            // slip hours for one employee and category give one 8-hour summary. Entries of
            // employees not being paid are dropped.
            var summaries = timesheets.Select(t => new { t.EmployeeId, t.PayrollCategoryId, t.Hours })
                .Concat(activitySlips.Select(a => new { a.EmployeeId, a.PayrollCategoryId, a.Hours }))
                .Where(h => employeeIds.Contains(h.EmployeeId))
                .GroupBy(h => new { h.EmployeeId, h.PayrollCategoryId })
                .Select(g =>
                {
                    var summary = ARLiveDynamicType<IPayrollTimesheetSummaryProjection>.NewInstance();
                    summary.EmployeeId = g.Key.EmployeeId;
                    summary.PayrollCategoryId = g.Key.PayrollCategoryId;
                    summary.Hours = g.Sum(h => h.Hours);
                    return summary;
                })
                .ToList();
            // The summaries are stored in the tree's scope under "PayrollTimesheetEntryData"; no
            // operation is added.
            tree.SetScopedValue("PayrollTimesheetEntryData", summaries);
            return tree;
        }

        /// <summary>The filter's employee; for a zero pay run sent automatically, all employees; else those of the pay frequency.</summary>
        public static IList<IEmployeePayrollDetailProjection> GetEmployeesToPay(IScopedDictionary scope, IPayRunParameters parameters)
        {
            // Missing employee payroll details give an empty result.
            var employeePayrollDetails = scope.GetEmployeePayrollDetails()?.Values ?? new List<IEmployeePayrollDetailProjection>();
            var filter = parameters.Filter;
            var payFrequency = GetPayFrequency(scope, parameters);
            // A filter employee wins over everything and ignores frequency. Otherwise an automatic
            // zero pay run takes every employee, and a null filter or any other run takes those
            // whose frequency matches.
            return employeePayrollDetails
                .Where(d => filter?.EmployeeId != null ? d.EmployeeId == filter.EmployeeId : filter?.IsAutoSendingZeroPayRun == true || d.PayFrequency == payFrequency)
                .ToList();
        }

        private static PayFrequency GetPayFrequency(IScopedDictionary scope, IPayRunParameters parameters)
        {
            // A given frequency is used as is. Otherwise the stored enum name is parsed, and a
            // missing or unparsable value falls back to Weekly.
            return parameters.PayFrequency
                ?? (Enum.TryParse<PayFrequency>(GetLastUsed(scope, KnownCompanyProperty.PayFrequency), out var lastUsed) ? lastUsed : PayFrequency.Weekly);
        }

        /// <summary>The value of the company property that keeps the last pay run's choice.</summary>
        private static string GetLastUsed(IScopedDictionary scope, KnownCompanyProperty property)
        {
            var properties = scope.GetScopedValue<ScopedValues, IDictionary<int, ICompanyPropertyProjection>>(ScopedValues.CompanyProperties, false);
            // Missing company properties, or no property named with the enum's description, give
            // null; names are compared exactly and the first match wins.
            return properties?.Values.FirstOrDefault(p => p.Name == property.GetEnumDescription())?.Value;
        }
    }
}
