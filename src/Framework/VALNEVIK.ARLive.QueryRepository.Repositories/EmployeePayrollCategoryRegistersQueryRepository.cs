using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeePayrollCategoryRegistersQueryRepository
    {
        public IList<IEmployeePayrollCategoryRegistersProjection> GetAll(IExecutionContext executionContext, DateTime? payRunDate)
        {
            return executionContext.Connection.Table<EmployeePayrollCategoryRegisterEntity>()
                .Where(r => payRunDate == null || r.DateOccurred <= payRunDate.Value)
                .Cast<IEmployeePayrollCategoryRegistersProjection>()
                .ToList();
        }
    }
}
