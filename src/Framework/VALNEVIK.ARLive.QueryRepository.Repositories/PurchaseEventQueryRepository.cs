/*
 * Lists purchase bill summaries through the shared business event summary query, narrowed by the
 * filter's date range and card.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Filters.PurchaseEvents;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PurchaseEventQueryRepository
    {
        public IEnumerable<IPurchaseEventProjection> GetPurchaseEvents(IExecutionContext executionContext, IGetPurchaseEventsFilter filter)
        {
            // A null filter passes null for all three bounds.
            return BusinessEventSummaryQuery.Query<IPurchaseEventProjection>(executionContext, (byte)BusinessEventType.PurchaseBill,
                filter?.DateFrom, filter?.DateTo, filter?.CardId);
        }
    }
}
