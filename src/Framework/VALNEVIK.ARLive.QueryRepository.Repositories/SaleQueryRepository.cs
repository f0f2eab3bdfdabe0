using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Processing;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class SaleQueryRepository
    {
        public bool AreThereAnySales(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<SaleEntity>().Any();
        }

        /// <summary>The invoice number and comment of each of the given sales that is in the file, by sale id.</summary>
        public IDictionary<int, PaymentValidationTransactionDetail> GetInvoiceCommentDetails(IExecutionContext executionContext, List<int> invoiceIds)
        {
            return executionContext.Connection.Table<SaleEntity>()
                .Where(s => invoiceIds.Contains(s.RecordId))
                .ToDictionary(s => s.RecordId, s => new PaymentValidationTransactionDetail { InvoiceNumber = s.InvoiceNumber, Comment = s.Comment });
        }
    }
}
