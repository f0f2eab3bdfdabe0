/*
 * Exposes the invoice base's event lookup for purchases; it returns null when the id is not a
 * saved purchase.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PurchaseQueryRepository : InvoiceQueryRepository<PurchaseEvent>
    {
        public ISAPIPurchaseEvent GetPurchaseEvent(IExecutionContext executionContext, int purchaseEventId)
        {
            return this.GetEvent(executionContext, purchaseEventId);
        }
    }
}
