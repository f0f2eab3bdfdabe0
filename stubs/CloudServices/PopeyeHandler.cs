// Stand-in for the "Popeye" gateway: the private online link it issues for each invoice of a data file, and the pay-bill-online data that goes with it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class PopeyeHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<(string DataFile, string Invoice), string> links = new ConcurrentDictionary<(string, string), string>();

        public string PathPrefix
        {
            get { return "/popeye/"; }
        }

        /// <summary>
        /// GET /popeye/{dataFile}/invoices/{invoice}/link: the invoice's private URL, issued on the first ask.
        /// GET /popeye/{dataFile}/invoices/{invoice}/paybillonline: the label, URL and message inviting the customer to pay it online.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var parts = path.Substring(this.PathPrefix.Length).Split('/');
            if (parts.Length != 4 || parts[1] != "invoices" || !Guid.TryParse(parts[0], out _))
            {
                return (400, "{\"error\":\"a data file and an invoice are required\"}");
            }

            var link = this.links.GetOrAdd((parts[0], parts[2]), _ => "https://invoices.popeye.example/" + Guid.NewGuid().ToString("N"));
            switch (parts[3])
            {
                case "link":
                    return (200, JsonSerializer.Serialize(new { PrivateUrl = link }));
                case "paybillonline":
                    return (200, JsonSerializer.Serialize(new
                    {
                        Label = "Pay now",
                        Url = link + "/pay",
                        MessageTitle = "Pay online",
                        MessageContent = "Pay invoice " + parts[2] + " online by card or bank transfer."
                    }));
                default:
                    return (404, "{\"error\":\"no such invoice resource\"}");
            }
        }
    }
}
