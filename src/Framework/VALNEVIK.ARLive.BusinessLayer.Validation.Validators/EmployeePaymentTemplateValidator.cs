/*
 * Checks an employee's pay against the payroll data held in the scoped context. It checks that the
 * employee is in payroll, then walks each pay line for its payroll category, its amount and its
 * job allocations. All failures are collected rather than stopping at the first.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>An employee's pay needs an employee in the payroll, existing payroll categories, amounts that are not negative and existing detail jobs.</summary>
    public class EmployeePaymentTemplateValidator : AggregateValidator<IEmployeePaymentTemplate>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IEmployeePaymentTemplate aggregate)
        {
            var results = new List<IValidationResult>();
            var employeePayrollDetails = context.GetEmployeePayrollDetails();
            // A null payroll details dictionary is treated the same as an employee missing from
            // it.
            if (employeePayrollDetails == null || !employeePayrollDetails.Values.Any(d => d.EmployeeId == aggregate.EmployeeId))
            {
                results.Add(Result(ValidationCodes.EmployeeNotInPayroll, Severity.Error, aggregate, nameof(aggregate.EmployeeId)));
            }

            var categories = context.GetPayrollCategories();
            // The job lookup may come back null, and then the job check below is skipped for every
            // line.
            var jobs = Find<IDictionary<int, IJobProjection>>(context, ScopedValues.JobById, ScopedValues.JobValidationProjections);
            // Each line is checked on its own, so one line can collect up to three errors.
            foreach (var line in aggregate.Lines)
            {
                if (!categories.ContainsKey(line.PayrollCategoryId))
                {
                    results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, line, nameof(line.PayrollCategoryId)));
                }

                if (line.Amount < 0)
                {
                    results.Add(Result(ValidationCodes.AmountMustNotBeNegative, Severity.Error, line, nameof(line.Amount)));
                }

                // A line fails if any allocation names a job missing from the lookup or a header
                // job. It gives one error however many allocations fail; for example, jobs 5
                // (missing) and 7 (header) together give one JobNotFound.
                if (jobs != null && line.JobAllocationList.Any(a => !jobs.TryGetValue(a.JobId, out var job) || job.IsHeader))
                {
                    results.Add(Result(ValidationCodes.JobNotFound, Severity.Error, line, nameof(line.JobAllocationList)));
                }
            }

            return results;
        }
    }
}
