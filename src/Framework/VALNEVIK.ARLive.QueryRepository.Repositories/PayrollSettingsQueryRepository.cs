/*
 * Returns the payroll settings as the first row of their table, despite the name GetAll, or null
 * when there is no row.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PayrollSettingsQueryRepository : QueryRepository.API.Repositories.IPayrollSettingsQueryRepository
    {
        public IPayrollSettingsProjection GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<PayrollSettingsEntity>().FirstOrDefault();
        }
    }
}
