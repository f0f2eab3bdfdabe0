/*
 * Reads employee entitlement accrual rows, either all of them keyed by record id or only those of
 * the employee behind a payroll detail id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeePayrollDetailsEntitlementAccrualQueryRepository
    {
        public IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> GetAll(IExecutionContext executionContext, DateTime? payRunDate)
        {
            return executionContext.Connection.Table<EmployeePayrollDetailsEntitlementAccrualEntity>().ToDictionary(e => e.RecordId, e => (IEmployeePayrollDetailsEntitlementAccrualProjection)e);
        }

        public IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> GetByEmployeePayRollDetailId(IExecutionContext executionContext, int employeePayrollDetailId,
            IList<IEmployeePayrollCategoryRegistersProjection> registers, DateTime date)
        {
            // If no payroll detail has the id, employeeId is null and the result is empty.
            var employeeId = executionContext.Connection.Table<EmployeePayrollDetailEntity>().FirstOrDefault(d => d.RecordId == employeePayrollDetailId)?.EmployeeId;
            // Filters the full accrual set in memory to the one employee and re-keys it by each
            // projection's Id.
            return this.GetAll(executionContext, date).Values.Where(a => a.EmployeeId == employeeId).ToDictionary(a => a.Id);
        }
    }
}
