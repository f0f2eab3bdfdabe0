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
        private readonly ConcurrentDictionary<string, bool> merchants = new ConcurrentDictionary<string, bool>();

        public string PathPrefix
        {
            get { return "/merchant/"; }
        }

        public void RegisterMerchant(string merchantId)
        {
            this.merchants[merchantId] = true;
        }

        /// <summary>
        /// GET /merchant/onlinepaymentsettings?merchantId=…: the registered merchant's settings, or null.
        /// GET /merchant/invoicecontrols?cloudDataFileGuid=…&amp;isNewToPayment=…&amp;isNewToInvoice=…: the file's invoice controls.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            if (path.EndsWith("/onlinepaymentsettings"))
            {
                query.TryGetValue("merchantId", out var merchantId);
                return (200, merchantId == null || !this.merchants.ContainsKey(merchantId) ? "null" : JsonSerializer.Serialize(new
                {
                    Id = merchantId,
                    Status = "ACTIVE",
                    OnlinePaymentsRegistrationStatus = "Approved",
                    OipMerchantDefault = true,
                    OipBpayMerchantDefault = true,
                    SurchargeDefault = "NotStarted",
                    T2pApplicationStatus = "NotRequested",
                    IsSuccess = true
                }));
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
