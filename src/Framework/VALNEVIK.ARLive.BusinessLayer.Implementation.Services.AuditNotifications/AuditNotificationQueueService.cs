/*
 * Builds one RestClient from the AuditNotificationQueueUrl setting at construction and posts each
 * notification object to its /messages path, so a changed setting only reaches new instances.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.AuditNotifications
{
    /// <summary>The audit-notification queue at the AuditNotificationQueueUrl setting.</summary>
    public class AuditNotificationQueueService
    {
        private readonly RestClient queue;

        public AuditNotificationQueueService(ConfigurationSettings configuration)
        {
            this.queue = new RestClient(configuration.AuditNotificationQueueUrl);
        }

        public void Send(object notification)
        {
            this.queue.Post<object>("/messages", notification);
        }
    }
}
