/*
 * Returns the first row of the accounting properties table through its projection interface, or
 * null when the table has no rows.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountingPropertiesQueryRepository
    {
        public IAccountingPropertiesProjection GetFirstOrDefault(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<AccountingPropertiesEntity>().FirstOrDefault();
        }
    }
}
