/*
 * Fetches payment event projections that match a filter by passing the execution context and
 * filter to a new CashPaymentEventQueryRepository.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.Services.QueryServices.SmartBills
{
    public class PaymentQueryService
    {
        public IList<IPaymentEventProjection> GetPaymentEvents(IExecutionContext executionContext, IGetPaymentEventsFilter filter)
        {
            var queryRepository = new CashPaymentEventQueryRepository();
            return queryRepository.GetPaymentEvents(executionContext, filter);
        }
    }
}
