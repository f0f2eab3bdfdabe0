/*
 * Builds one payment template per employee payroll detail in scope and recalculates templates
 * after edits, always through the private Calculate. GetEmployeePaymentTemplates creates a line
 * per assigned category, with a rate and hours for hourly wage lines, then calculates the template
 * and queues an EmployeePaymentTemplateOperation for it. The edit methods change the given
 * template and return it. Calculate works in a fixed order: wages first, then gross pay and
 * ordinary-time earnings, then the lines that depend on them. A kept line keeps its amount but
 * still counts in the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.PayrollEngine.Utility;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>
    /// Calculates employees' pays by payroll category: salary per pay, or hours (timesheet or standard) at the hourly
    /// rate times the category's rate; superannuation on ordinary-time earnings; deductions; PAYG by the tax table.
    /// </summary>
    public class PayRunTemplateService
    {
        public Tree<IBusinessOperation> GetEmployeePaymentTemplates(Tree<IBusinessOperation> tree, IPayRun payRun, List<IPayrollTimesheetSummaryProjection> unprocessedTimesheets)
        {
            var settings = tree.GetPayrollSettings();
            var categories = tree.GetPayrollCategories();
            // Every employee payroll detail that the scope holds gets a template.
            foreach (var detail in tree.GetEmployeePayrollDetails().Values)
            {
                var template = ARLiveDynamicType<IEmployeePaymentTemplate>.NewInstance();
                template.EmployeeId = detail.EmployeeId;
                template.EmployeePayrollDetailId = detail.Id;
                // The payment comes from the settings' default pay-from account, so the payroll
                // settings must not be null here.
                template.AccountId = settings.DefaultPayFromAccountId;
                template.PaymentMethod = detail.PaymentMethod;
                template.Memo = "Pay " + payRun.PayPeriodStart.ToString("dd/MM/yyyy") + " to " + payRun.PayPeriodEnd.ToString("dd/MM/yyyy");
                foreach (var category in detail.PayrollCategoryIds.Select(id => categories[id]))
                {
                    // Only hourly wage categories get hourly lines. Salary wages, superannuation,
                    // deductions and tax get financial lines whose amount Calculate sets.
                    var line = category.Type == PayrollCategoryType.Wages && category.PayBasis == PayBasis.Hourly
                        ? ARLiveDynamicType<IEmployeePaymentTemplateHourlyLine>.NewInstance()
                        : ARLiveDynamicType<IEmployeePaymentTemplateFinancialLine>.NewInstance();
                    line.PayrollCategoryId = category.Id;
                    if (line is IEmployeePaymentTemplateHourlyLine hourlyLine)
                    {
                        // The line rate is the employee's hourly rate scaled by the category's
                        // rate: 30 at a category rate of 1.5 gives 45 per hour.
                        hourlyLine.Rate = detail.HourlyRate * category.Rate;
                        hourlyLine.Hours = GetStandardHours(tree, detail, category.Id, unprocessedTimesheets);
                    }

                    template.Lines.Add(line);
                }

                // Passing no kept line calculates every line from scratch.
                Calculate(tree, template, null);
                tree.AddChild(new EmployeePaymentTemplateOperation(template));
            }

            return tree;
        }

        /// <summary>Keeps the edited amount and calculates the other lines.</summary>
        public IEmployeePaymentTemplate CalculateAmount(Tree<IBusinessOperation> tree, IPayRun payRun, IEmployeePaymentTemplate template, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            // The edited line is the kept line, so it must be the same instance as the one in
            // template.Lines, because Calculate compares lines by reference.
            return Calculate(tree, template, editedLine);
        }

        /// <summary>Calculates the edited line's amount from its hours, and the other lines.</summary>
        public IEmployeePaymentTemplate CalculateHours(Tree<IBusinessOperation> tree, IPayRun payRun, IEmployeePaymentTemplate template, IEmployeePaymentTemplateHourlyLine editedLine)
        {
            // The edited line is not kept, so its amount is recomputed from its hours and rate
            // along with the other lines.
            return Calculate(tree, template, null);
        }

        /// <summary>Drops the edit of the line's amount: all lines are calculated.</summary>
        public IEmployeePaymentTemplate RecalculateAmount(Tree<IBusinessOperation> tree, IPayRun payRun, IEmployeePaymentTemplate template,
            List<IPayrollTimesheetSummaryProjection> unprocessedTimesheets, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            return Calculate(tree, template, null);
        }

        /// <summary>Puts back the line's timesheet or standard hours, and calculates all lines again.</summary>
        public IEmployeePaymentTemplate RecalculateHours(Tree<IBusinessOperation> tree, IPayRun payRun, IEmployeePaymentTemplate template,
            List<IPayrollTimesheetSummaryProjection> unprocessedTimesheets, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            // Only an hourly line has hours to restore; any other edited line just leads to a full
            // recalculation.
            if (editedLine is IEmployeePaymentTemplateHourlyLine hourlyLine)
            {
                var detail = tree.GetEmployeePayrollDetails()[template.EmployeePayrollDetailId];
                hourlyLine.Hours = GetStandardHours(tree, detail, hourlyLine.PayrollCategoryId, unprocessedTimesheets);
            }

            return Calculate(tree, template, null);
        }

        /// <summary>The employee's timesheet hours of the category if there are timesheets, else the standard hours of the default hourly category.</summary>
        private static decimal GetStandardHours(Tree<IBusinessOperation> tree, IEmployeePayrollDetailProjection detail, int payrollCategoryId,
            List<IPayrollTimesheetSummaryProjection> unprocessedTimesheets)
        {
            var timesheets = (unprocessedTimesheets ?? new List<IPayrollTimesheetSummaryProjection>()).Where(t => t.EmployeeId == detail.EmployeeId).ToList();
            // If the employee has any summaries at all, only timesheets count. A category with
            // none gets 0 rather than standard hours: with 38 hours booked to ordinary time, an
            // overtime line gets 0 unless it has its own summary.
            if (timesheets.Count > 0)
            {
                return timesheets.Where(t => t.PayrollCategoryId == payrollCategoryId).Sum(t => t.Hours);
            }

            // Without timesheets, only the default hours category gets the employee's hours in the
            // pay period; every other hourly category starts at 0.
            return payrollCategoryId == tree.GetPayrollSettings().DefaultFederalHoursPayrollCategoryId ? detail.HoursInPayPeriod : 0;
        }

        /// <summary>Calculates the lines other than the kept one, and the template's gross and net pay.</summary>
        private static IEmployeePaymentTemplate Calculate(Tree<IBusinessOperation> tree, IEmployeePaymentTemplate template, IEmployeePaymentTemplateFinancialLine keptLine)
        {
            var categories = tree.GetPayrollCategories();
            var detail = tree.GetEmployeePayrollDetails()[template.EmployeePayrollDetailId];
            // Every line except the kept one is recalculated; the comparison is by reference.
            var lines = template.Lines.Where(l => l != keptLine).ToList();
            foreach (var line in lines.Where(l => categories[l.PayrollCategoryId].Type == PayrollCategoryType.Wages))
            {
                // An hourly wage is hours times rate rounded to cents: 7.5 × 45 = 337.50. A salary
                // line is the annual salary per pay: 50000 fortnightly is 1923.0769…, rounded to
                // 1923.08.
                line.Amount = line is IEmployeePaymentTemplateHourlyLine hourlyLine
                    ? Math.Round(hourlyLine.Hours * hourlyLine.Rate, 2, MidpointRounding.AwayFromZero)
                    : Math.Round(detail.AnnualSalary / PaysPerYear(detail.PayFrequency), 2, MidpointRounding.AwayFromZero);
            }

            // Totals use all wage lines, the kept one included. They are taken after the wages
            // above are set, so superannuation and tax see current amounts.
            var wages = template.Lines.Where(l => categories[l.PayrollCategoryId].Type == PayrollCategoryType.Wages).ToList();
            var grossPay = wages.Sum(l => l.Amount);
            var ordinaryTimeEarnings = wages.Where(l => categories[l.PayrollCategoryId].IsOrdinaryTimeEarnings).Sum(l => l.Amount);
            foreach (var line in lines)
            {
                var category = categories[line.PayrollCategoryId];
                switch (category.Type)
                {
                    case PayrollCategoryType.Superannuation:
                        // Superannuation is the category's percentage of ordinary-time earnings,
                        // or 0 when CalculationBasis is null: 11 on 1000 gives 110.00.
                        line.Amount = Math.Round(ordinaryTimeEarnings * category.CalculationBasis.GetValueOrDefault() / 100, 2, MidpointRounding.AwayFromZero);
                        break;
                    case PayrollCategoryType.Deduction:
                        // A deduction is the category's rate taken as a fixed amount per pay,
                        // whatever the earnings.
                        line.Amount = category.Rate;
                        break;
                    case PayrollCategoryType.Tax:
                        // PAYG is read from the employee's tax table, found by TaxTableId, for the
                        // gross pay and the employee's pay frequency.
                        line.Amount = PayrollUtility.GetPaygWithholding(tree.GetTaxTables()[detail.TaxTableId], grossPay, detail.PayFrequency);
                        break;
                }
            }

            template.GrossPay = grossPay;
            // Net pay is gross pay less tax and deductions, with superannuation left out: 1000
            // gross, 200 tax and 50 of deductions give 750.
            template.NetPay = grossPay - template.Lines
                .Where(l => categories[l.PayrollCategoryId].Type == PayrollCategoryType.Tax || categories[l.PayrollCategoryId].Type == PayrollCategoryType.Deduction)
                .Sum(l => l.Amount);
            return template;
        }

        private static int PaysPerYear(PayFrequency payFrequency)
        {
            // Any frequency other than weekly or fortnightly counts as monthly, at 12 pays a year.
            return payFrequency == PayFrequency.Weekly ? 52 : payFrequency == PayFrequency.Fortnightly ? 26 : 12;
        }
    }
}
