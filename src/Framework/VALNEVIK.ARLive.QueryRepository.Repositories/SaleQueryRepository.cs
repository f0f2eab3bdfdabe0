using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class SaleQueryRepository : InvoiceQueryRepository<SaleEvent>
    {
        public ISAPISaleEvent GetSaleEvent(IExecutionContext executionContext, int saleEventId)
        {
            return this.GetEvent(executionContext, saleEventId);
        }
    }
}
