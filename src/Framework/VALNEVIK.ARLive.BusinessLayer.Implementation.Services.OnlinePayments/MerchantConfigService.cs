/*
 * Reads merchant settings over HTTP. The service URL is taken from the execution context's
 * configuration at construction. Each public call builds a query path and hands it to the private
 * Get. Get makes a new RestClient for each call, reads the reply into the private answer type and
 * copies it onto IMerchantConfigContainerResult. A null answer gives null.
 */
using System;
using System.Text.Json.Serialization;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services.OnlinePayments;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.OnlinePayments
{
    /// <summary>Client of the merchant service at the MerchantServiceUrl setting.</summary>
    public class MerchantConfigService : IMerchantConfigService
    {
        private readonly string serviceUrl;

        public MerchantConfigService(IExecutionContext executionContext)
        {
            this.serviceUrl = executionContext.Configuration.MerchantServiceUrl;
        }

        public IMerchantConfigContainerResult GetOnlinePaymentSettings(Guid? cloudDataFileGuid, string merchantId)
        {
            // The guid goes into the query as it is, and a null guid leaves that parameter empty;
            // a null merchantId is sent as empty text, not skipped.
            return this.Get("/merchant/onlinepaymentsettings?cloudDataFileGuid=" + cloudDataFileGuid + "&merchantId=" + Uri.EscapeDataString(merchantId ?? string.Empty));
        }

        public IMerchantConfigContainerResult GetInvoiceControls(Guid? cloudDataFileGuid, bool isNewToPayment, bool isNewToInvoice)
        {
            // The flags are written as True or False, the way bool.ToString writes them.
            return this.Get("/merchant/invoicecontrols?cloudDataFileGuid=" + cloudDataFileGuid + "&isNewToPayment=" + isNewToPayment + "&isNewToInvoice=" + isNewToInvoice);
        }

        private IMerchantConfigContainerResult Get(string path)
        {
            var answer = new RestClient(this.serviceUrl).Get<MerchantConfigAnswer>(path);
            return answer == null ? null : CloneFactory.Copy<MerchantConfigAnswer, IMerchantConfigContainerResult, IMerchantConfigContainerResult>(answer);
        }

        private class MerchantConfigAnswer
        {
            public InvoiceControlsAnswer Controls { get; set; }

            /// <summary>
            /// With System.Text.Json this converter reads the status from its member name as text,
            /// and numbers are also accepted by default; the same holds for the other two enums
            /// below.
            /// </summary>
            [JsonConverter(typeof(JsonStringEnumConverter))]
            public OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus { get; set; }

            public bool OipMerchantDefault { get; set; }

            public bool OipBpayMerchantDefault { get; set; }

            [JsonConverter(typeof(JsonStringEnumConverter))]
            public CustomerPaymentSurchargingRegistrationStatus SurchargeDefault { get; set; }

            [JsonConverter(typeof(JsonStringEnumConverter))]
            public T2pApplicationStatusType T2pApplicationStatus { get; set; }

            public string Id { get; set; }

            public string Status { get; set; }

            public bool IsSuccess { get; set; }
        }

        private class InvoiceControlsAnswer : IInvoiceControls
        {
            public bool ShareLink { get; set; }

            public bool ShareEmail { get; set; }

            public bool ExportPdf { get; set; }

            public bool ExportDownload { get; set; }

            public bool OfflinePayments { get; set; }

            public bool AllowUnverifiedBankAccount { get; set; }

            /// <summary>
            /// The grace-period values are nullable, so they stay null when the answer leaves them
            /// out.
            /// </summary>
            public int? GracePeriodInitialDuration { get; set; }

            public int? GracePeriodSubmissionDuration { get; set; }

            public string GracePeriodStage { get; set; }

            public DateTime? GracePeriodEndDate { get; set; }

            public string ControlFlow { get; set; }
        }
    }
}
