/*
 * Loads every linked payroll category map row as a projection keyed by its record id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class LinkedPayrollCategoryMapQueryRepository
    {
        public IDictionary<int, ILinkedPayrollCategoryMapProjection> GetAll(IExecutionContext executionContext)
        {
            // An empty table gives an empty dictionary.
            return executionContext.Connection.Table<LinkedPayrollCategoryMapEntity>().ToDictionary(e => e.RecordId, e => (ILinkedPayrollCategoryMapProjection)e);
        }
    }
}
