// Stand-in for the payment-identification service: finds payment details (BSB and bank account numbers) in the texts it is sent.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace VALNEVIK.CloudServices.Stubs
{
    public class PaymentIdentificationHandler : IServiceHandler
    {
        private static readonly Regex Bsb = new Regex(@"\b\d{3}-\d{3}\b");
        private static readonly Regex AccountNumber = new Regex(@"\b\d{6,10}\b");

        public string PathPrefix
        {
            get { return "/paymentidentification/"; }
        }

        /// <summary>
        /// POST /paymentidentification/validate {CloudDataFileGuid, Operation, Source, Items: [{ResourceId, Content, Details: [{InvoiceNumber}]}]}:
        /// MATCH with a reason per payment detail found, NO_MATCH, or ERROR for a request without a data file.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var request = JsonDocument.Parse(body).RootElement;
            var reasons = new List<object>();
            if (request.GetProperty("CloudDataFileGuid").ValueKind == JsonValueKind.Null)
            {
                return (200, JsonSerializer.Serialize(new { Status = "ERROR", ErrorMessage = "The request names no data file", Reasons = reasons }));
            }

            foreach (var item in request.GetProperty("Items").EnumerateArray())
            {
                var resourceId = item.GetProperty("ResourceId").GetString();
                var content = item.GetProperty("Content").GetString() ?? string.Empty;
                // The numbers of the invoices the text belongs to are no account numbers.
                var invoiceNumbers = item.GetProperty("Details").EnumerateArray().Select(d => d.GetProperty("InvoiceNumber").GetString()).ToList();
                if (Bsb.IsMatch(content))
                {
                    reasons.Add(new { ResourceId = resourceId, Reason = "BSB number" });
                }

                if (AccountNumber.Matches(content).Any(m => !invoiceNumbers.Contains(m.Value)))
                {
                    reasons.Add(new { ResourceId = resourceId, Reason = "Bank account number" });
                }
            }

            return (200, JsonSerializer.Serialize(new { Status = reasons.Count > 0 ? "MATCH" : "NO_MATCH", ErrorMessage = (string)null, Reasons = reasons }));
        }
    }
}
