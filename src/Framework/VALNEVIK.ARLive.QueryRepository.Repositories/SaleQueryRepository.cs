/*
 * Reads sale events: a single sale with its lines through the invoice base, whether any sale
 * exists, and the invoice number and memo of given sales for payment validation.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Processing;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class SaleQueryRepository : InvoiceQueryRepository<SaleEvent>
    {
        public ISAPISaleEvent GetSaleEvent(IExecutionContext executionContext, int saleEventId)
        {
            return this.GetEvent(executionContext, saleEventId);
        }

        public bool AreThereAnySales(IExecutionContext executionContext)
        {
            // Any stops at the first matching event.
            return executionContext.Connection.Table<BusinessEventEntity>().Any(e => e.Type == (byte)CoreEventType.SaleEvent);
        }

        /// <summary>The invoice number and comment (the sale's memo) of each of the given sales that is in the file, by sale id.</summary>
        public IDictionary<int, PaymentValidationTransactionDetail> GetInvoiceCommentDetails(IExecutionContext executionContext, List<int> invoiceIds)
        {
            // The invoice number comes from the event's Description. Ids that are not sales, or
            // not in the file, are absent, and duplicate ids in the list add no extra keys because
            // each row is read once.
            return executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == (byte)CoreEventType.SaleEvent && invoiceIds.Contains(e.RecordId))
                .ToDictionary(e => e.RecordId, e => new PaymentValidationTransactionDetail { InvoiceNumber = e.Description, Comment = e.Memo });
        }
    }
}
