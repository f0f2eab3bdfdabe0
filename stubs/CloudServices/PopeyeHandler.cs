// Stand-in for the "Popeye" e-mail service: accepts the e-mails of each data file and keeps their sent-e-mail log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class PopeyeHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, List<object>> logs = new ConcurrentDictionary<string, List<object>>();

        public string PathPrefix
        {
            get { return "/popeye/datafiles/"; }
        }

        /// <summary>
        /// POST /popeye/datafiles/{id}/emails {EmailMessage: {To, Subject, Body}, ProductVersion}: accepted when it has a
        /// recipient, then logged. GET /popeye/datafiles/{id}/emails: the data file's log.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var dataFile = path.Substring(this.PathPrefix.Length).Split('/')[0];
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
