// Stand-in for the audit-notification queue: keeps the notifications received for each data file, in order.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class AuditNotificationQueueHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, ConcurrentQueue<JsonElement>> notifications = new ConcurrentDictionary<string, ConcurrentQueue<JsonElement>>();

        public string PathPrefix
        {
            get { return "/auditnotifications/"; }
        }

        public IList<JsonElement> Notifications(string dataFileGuid)
        {
            return this.notifications.TryGetValue(dataFileGuid, out var received) ? received.ToList() : new List<JsonElement>();
        }

        /// <summary>POST /auditnotifications/messages: keeps a notification about a data file (CompanyFile.DataFileGuid).</summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var notification = method == "POST" ? JsonDocument.Parse(body).RootElement.Clone() : default;
            var dataFile = method == "POST" ? notification.GetProperty("CompanyFile").GetProperty("DataFileGuid").GetString() : null;
            if (string.IsNullOrEmpty(dataFile))
            {
                return (400, "{\"error\":\"a notification about a data file is required\"}");
            }

            this.notifications.GetOrAdd(dataFile, _ => new ConcurrentQueue<JsonElement>()).Enqueue(notification);
            return (201, "{}");
        }
    }
}
