/*
 * Handles purchase events entirely through InvoiceEventService, adding no members of its own.
 */
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class PurchaseEventService : InvoiceEventService<ISAPIPurchaseEvent>
    {
    }
}
