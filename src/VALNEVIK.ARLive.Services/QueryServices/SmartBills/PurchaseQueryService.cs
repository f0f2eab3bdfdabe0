/*
 * Returns purchase event projections for a filter from a new PurchaseEventQueryRepository,
 * enumerating them into a list before returning.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Filters.PurchaseEvents;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.Services.QueryServices.SmartBills
{
    public class PurchaseQueryService
    {
        public IList<IPurchaseEventProjection> GetPurchaseEvents(IExecutionContext executionContext, IGetPurchaseEventsFilter filter)
        {
            return new PurchaseEventQueryRepository().GetPurchaseEvents(executionContext, filter).ToList();
        }
    }
}
