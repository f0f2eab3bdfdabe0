/*
 * Reads employee payroll details, each filled in with the payroll category ids of its lines and
 * the employee's card name. Every lookup goes through Get with a filter, except the date-based
 * employee lookup, which filters the result of the date-based GetAll. The forms differ in whether
 * employment is judged against a date, a payroll year, or not at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeePayrollDetailQueryRepository : QueryRepository.API.Repositories.IEmployeePayrollDetailQueryRepository
    {
        /// <summary>The employees who have started by the date and were not terminated before its payroll year.</summary>
        public IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, DateTime date)
        {
            // An employee counts when the start date is on or before the date and any termination
            // falls in the same or a later payroll year, so someone terminated earlier in the
            // date's payroll year is still included.
            return this.Get(executionContext, d => d.StartDate <= date && (d.TerminationDate == null || d.TerminationDate.Value.GetPayrollYear() >= date.GetPayrollYear()));
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, int payrollYear)
        {
            // The same rule applied by year: started in or before payrollYear and not terminated
            // in an earlier payroll year.
            return this.Get(executionContext, d => d.StartDate.GetPayrollYear() <= payrollYear && (d.TerminationDate == null || d.TerminationDate.Value.GetPayrollYear() >= payrollYear));
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, List<int> employeeIds, DateTime date)
        {
            // Filters the details already limited by date and re-keys them by each projection's
            // Id.
            return this.GetAll(executionContext, date).Values.Where(d => employeeIds.Contains(d.EmployeeId)).ToDictionary(d => d.Id);
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIdsForPayRunCalculate(IExecutionContext executionContext, List<int> employeeIds, DateTime date)
        {
            return this.GetByEmployeeIds(executionContext, employeeIds, date);
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext)
        {
            return this.Get(executionContext, d => true);
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, IEnumerable<int> employeeIds)
        {
            return this.Get(executionContext, d => employeeIds.Contains(d.EmployeeId));
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, IEnumerable<int?> employeeIds)
        {
            // OfType<int> passes only non-null values, so null ids are dropped.
            return this.GetByEmployeeIds(executionContext, employeeIds.OfType<int>());
        }

        private IDictionary<int, IEmployeePayrollDetailProjection> Get(IExecutionContext executionContext, Func<EmployeePayrollDetailEntity, bool> filter)
        {
            // Lines and cards are each loaded whole once, so the lookups for each detail run in
            // memory. A detail without lines gets an empty category list, because a lookup returns
            // an empty group for a missing key.
            var lines = executionContext.Connection.Table<EmployeePayrollDetailLineEntity>().ToLookup(l => l.EmployeePayrollDetailId);
            var cards = executionContext.Connection.Table<CardEntity>().ToList();
            return executionContext.Connection.Table<EmployeePayrollDetailEntity>()
                .Where(filter)
                .ToDictionary(d => d.RecordId, d =>
                {
                    d.PayrollCategoryIds = lines[d.RecordId].Select(l => l.PayrollCategoryId).ToList();
                    // EmployeeName is null when no card has the employee id.
                    d.EmployeeName = cards.FirstOrDefault(c => c.RecordId == d.EmployeeId)?.Name;
                    return (IEmployeePayrollDetailProjection)d;
                });
        }
    }
}
