/*
 * Loads every payroll category in the file as a projection keyed by its record id, serving the
 * payroll category query repository interface.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PayrollCategoryQueryRepository : QueryRepository.API.Repositories.IPayrollCategoryQueryRepository
    {
        public IDictionary<int, IPayrollCategoryProjection> GetAll(IExecutionContext executionContext, int defaultFederalWagesPayrollCategoryId, int defaultFederalHoursPayrollCategoryId)
        {
            // An empty table gives an empty dictionary.
            return executionContext.Connection.Table<PayrollCategoryEntity>().ToDictionary(e => e.RecordId, e => (IPayrollCategoryProjection)e);
        }
    }
}
