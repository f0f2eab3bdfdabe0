/*
 * Loads every tax code from the connection into a dictionary keyed by RecordId, handing each
 * entity out as its ITaxCodeProjection; no filter is applied.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class TaxCodeQueryRepository
    {
        public IDictionary<int, ITaxCodeProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<TaxCodeEntity>().ToDictionary(e => e.RecordId, e => (ITaxCodeProjection)e);
        }
    }
}
