/*
 * Implements ITaxTableQueryRepository by reading the whole tax table into a dictionary keyed by
 * RecordId, each entity returned as its projection; an empty table gives an empty dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class TaxTableQueryRepository : QueryRepository.API.Repositories.ITaxTableQueryRepository
    {
        public IDictionary<int, ITaxTableProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<TaxTableEntity>().ToDictionary(e => e.RecordId, e => (ITaxTableProjection)e);
        }
    }
}
