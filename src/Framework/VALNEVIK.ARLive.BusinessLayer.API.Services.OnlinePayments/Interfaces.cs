using System;
using VALNEVIK.ARLive.API.Container.Services;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services.OnlinePayments
{
    /// <summary>The merchant service's settings for a data file; null where the service gives nothing.</summary>
    public interface IMerchantConfigService
    {
        IMerchantConfigContainerResult GetOnlinePaymentSettings(Guid? cloudDataFileGuid, string merchantId);

        IMerchantConfigContainerResult GetInvoiceControls(Guid? cloudDataFileGuid, bool isNewToPayment, bool isNewToInvoice);
    }
}
