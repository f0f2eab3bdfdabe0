using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeePayrollDetailQueryRepository
    {
        /// <summary>The employees who have started by the date and were not terminated before its payroll year.</summary>
        public IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, DateTime date)
        {
            return this.Get(executionContext, d => d.StartDate <= date && (d.TerminationDate == null || d.TerminationDate.Value.GetPayrollYear() >= date.GetPayrollYear()));
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, int payrollYear)
        {
            return this.Get(executionContext, d => d.StartDate.GetPayrollYear() <= payrollYear && (d.TerminationDate == null || d.TerminationDate.Value.GetPayrollYear() >= payrollYear));
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, List<int> employeeIds, DateTime date)
        {
            return this.GetAll(executionContext, date).Values.Where(d => employeeIds.Contains(d.EmployeeId)).ToDictionary(d => d.Id);
        }

        public IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIdsForPayRunCalculate(IExecutionContext executionContext, List<int> employeeIds, DateTime date)
        {
            return this.GetByEmployeeIds(executionContext, employeeIds, date);
        }

        private IDictionary<int, IEmployeePayrollDetailProjection> Get(IExecutionContext executionContext, Func<EmployeePayrollDetailEntity, bool> filter)
        {
            var lines = executionContext.Connection.Table<EmployeePayrollDetailLineEntity>().ToLookup(l => l.EmployeePayrollDetailId);
            return executionContext.Connection.Table<EmployeePayrollDetailEntity>()
                .Where(filter)
                .ToDictionary(d => d.RecordId, d =>
                {
                    d.PayrollCategoryIds = lines[d.RecordId].Select(l => l.PayrollCategoryId).ToList();
                    return (IEmployeePayrollDetailProjection)d;
                });
        }
    }
}
