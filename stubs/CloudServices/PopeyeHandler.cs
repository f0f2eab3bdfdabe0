// Stand-in for the "Popeye" gateway: the private online link it issues for each invoice of a data file with its pay-bill-online data, and the e-mails it sends and logs per data file.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System;

namespace VALNEVIK.CloudServices.Stubs
{
    public class PopeyeHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, List<object>> logs = new ConcurrentDictionary<string, List<object>>();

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
            if (path.StartsWith("/popeye/datafiles/"))
            {
                return this.HandleEmails(method, path, query, body);
            }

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

        /// <summary>
        /// POST /popeye/datafiles/{id}/emails {EmailMessage: {To, Subject, Body}, ProductVersion}: accepted when it has a
        /// recipient, then logged. GET /popeye/datafiles/{id}/emails: the data file's log.
        /// </summary>
        private (int StatusCode, string Body) HandleEmails(string method, string path, IDictionary<string, string> query, string body)
        {
            var dataFile = path.Substring("/popeye/datafiles/".Length).Split('/')[0];
            var log = this.logs.GetOrAdd(dataFile, _ => new List<object>());
            lock (log)
            {
                if (method == "GET")
                {
                    return (200, JsonSerializer.Serialize(log));
                }

                var message = JsonDocument.Parse(body).RootElement.GetProperty("EmailMessage");
                var to = message.GetProperty("To").EnumerateArray().Select(a => a.GetString()).ToList();
                var messageUid = to.Count > 0 ? Guid.NewGuid().ToString() : null;
                if (messageUid != null)
                {
                    log.Add(new { MessageUid = messageUid, To = to, Subject = message.GetProperty("Subject").GetString(), DateSent = DateTime.UtcNow });
                }

                return (200, JsonSerializer.Serialize(new { IsAccepted = messageUid != null, MessageUid = messageUid }));
            }
        }
    }
}
