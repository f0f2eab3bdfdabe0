using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>The "Popeye" gateway at the PopeyeApiUrl setting.</summary>
    internal static class PopeyeGateway
    {
        /// <summary>What the gateway holds under the given name for an invoice (sale) of the cloud data file.</summary>
        public static T GetInvoiceResource<T>(ConfigurationSettings configuration, string cloudDataFileGuid, int saleId, string resource)
        {
            return new RestClient(configuration.PopeyeApiUrl).Get<T>("/popeye/" + cloudDataFileGuid + "/invoices/" + saleId + "/" + resource);
        }
    }
}
