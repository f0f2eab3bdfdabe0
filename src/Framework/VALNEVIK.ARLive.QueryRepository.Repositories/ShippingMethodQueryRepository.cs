/*
 * Loads every shipping method, with no filter, into a dictionary keyed by RecordId, handing each
 * entity out as its projection interface.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ShippingMethodQueryRepository
    {
        public IDictionary<int, IShippingMethodProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<ShippingMethodEntity>().ToDictionary(e => e.RecordId, e => (IShippingMethodProjection)e);
        }
    }
}
