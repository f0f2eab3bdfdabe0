/*
 * Lists cash payment events as payment event projections through the shared business event summary
 * query, passing on the filter's dates and card.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.Types;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CashPaymentEventQueryRepository
    {
        public IList<IPaymentEventProjection> GetPaymentEvents(IExecutionContext executionContext, IGetPaymentEventsFilter filter)
        {
            // A null filter leaves every date and card condition off, so all cash payments are
            // returned.
            return BusinessEventSummaryQuery.Query<IPaymentEventProjection>(executionContext, (byte)BusinessEventAction.CashPayment,
                filter?.DateFrom, filter?.DateTo, filter?.CardId);
        }
    }
}
