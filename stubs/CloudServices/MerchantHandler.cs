// Stand-in for the merchant service: the online payment settings of the merchants registered with it (by licence serial
// number), and invoice controls computed from what the data file reports of itself.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class MerchantHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, object> merchants = new ConcurrentDictionary<string, object>();

        public string PathPrefix
        {
            get { return "/merchant/"; }
        }

        public void RegisterMerchant(string merchantId, string status, string registrationStatus, bool oipMerchantDefault,
            bool oipBpayMerchantDefault, string surchargeDefault, string t2pApplicationStatus)
        {
            this.merchants[merchantId] = new
            {
                Id = merchantId,
                Status = status,
                OnlinePaymentsRegistrationStatus = registrationStatus,
                OipMerchantDefault = oipMerchantDefault,
                OipBpayMerchantDefault = oipBpayMerchantDefault,
                SurchargeDefault = surchargeDefault,
                T2pApplicationStatus = t2pApplicationStatus,
                IsSuccess = true
            };
        }

        /// <summary>
        /// GET /merchant/onlinepaymentsettings?merchantId=…: the settings registered for the merchant, or null.
        /// GET /merchant/invoicecontrols?cloudDataFileGuid=…&amp;isNewToPayment=…&amp;isNewToInvoice=…: the file's invoice controls.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            if (path.EndsWith("/onlinepaymentsettings"))
            {
                query.TryGetValue("merchantId", out var merchantId);
                return (200, merchantId != null && this.merchants.TryGetValue(merchantId, out var settings) ? JsonSerializer.Serialize(settings) : "null");
            }

            if (path.EndsWith("/invoicecontrols"))
            {
                var newToInvoice = bool.Parse(query["isNewToInvoice"]);
                // A file that invoices but has no payment details set up gets a grace period to add them.
                var gracePeriod = !newToInvoice && bool.Parse(query["isNewToPayment"]);
                return (200, JsonSerializer.Serialize(new
                {
                    Id = query["cloudDataFileGuid"],
                    Status = "ACTIVE",
                    IsSuccess = true,
                    Controls = new
                    {
                        ShareLink = true,
                        ShareEmail = true,
                        ExportPdf = !newToInvoice,
                        ExportDownload = !newToInvoice,
                        OfflinePayments = !newToInvoice,
                        AllowUnverifiedBankAccount = gracePeriod,
                        GracePeriodInitialDuration = gracePeriod ? 30 : (int?)null,
                        GracePeriodSubmissionDuration = gracePeriod ? 14 : (int?)null,
                        GracePeriodStage = gracePeriod ? "INITIAL" : null,
                        GracePeriodEndDate = gracePeriod ? DateTime.Today.AddDays(30) : (DateTime?)null,
                        ControlFlow = newToInvoice ? "NEW_TO_INVOICING" : gracePeriod ? "GRACE_PERIOD" : "STANDARD"
                    }
                }));
            }

            return (404, "{\"error\":\"no such merchant resource\"}");
        }
    }
}
