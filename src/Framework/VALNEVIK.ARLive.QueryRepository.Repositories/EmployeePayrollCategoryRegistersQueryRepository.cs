/*
 * Reads payroll category register entries in two ways: all of them up to an optional date, or
 * those of one employee and payroll year up to a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeePayrollCategoryRegistersQueryRepository : QueryRepository.API.Repositories.IEmployeePayrollCategoryRegisterQueryRepository
    {
        public IList<IEmployeePayrollCategoryRegistersProjection> GetAll(IExecutionContext executionContext, DateTime? payRunDate)
        {
            return executionContext.Connection.Table<EmployeePayrollCategoryRegisterEntity>()
                .Where(r => payRunDate == null || r.DateOccurred <= payRunDate.Value)
                .Cast<IEmployeePayrollCategoryRegistersProjection>()
                .ToList();
        }

        public IList<IEmployeePayrollCategoryRegistersProjection> GetByEmployeePayRollDetailId(IExecutionContext executionContext, int employeePayrollDetailId, int payrollYear, DateTime date)
        {
            // The employee is found through the payroll detail id. If no detail matches,
            // employeeId is null, no entry compares equal, and the list is empty.
            var employeeId = executionContext.Connection.Table<EmployeePayrollDetailEntity>().FirstOrDefault(d => d.RecordId == employeePayrollDetailId)?.EmployeeId;
            return this.GetAll(executionContext, date).Where(r => r.EmployeeId == employeeId && r.PayrollYear == payrollYear).ToList();
        }
    }
}
