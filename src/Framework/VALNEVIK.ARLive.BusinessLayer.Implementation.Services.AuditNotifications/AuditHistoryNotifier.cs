/*
 * Turns each change into an anonymous message and posts it through the queue service. The message
 * holds the company file given at construction, the entity name, the record id, the change type as
 * text and the current UTC time. Nothing is batched, so each Notify call makes one post.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.AuditHistoryNotifications;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.AuditNotifications
{
    /// <summary>Puts a notification of each change of the company file on the audit-notification queue.</summary>
    public class AuditHistoryNotifier : IAuditHistoryNotifier
    {
        private readonly CompanyFileData companyFile;
        private readonly AuditNotificationQueueService queue;

        public AuditHistoryNotifier(CompanyFileData companyFile, AuditNotificationQueueService queue)
        {
            this.companyFile = companyFile;
            this.queue = queue;
        }

        public void Notify(string entityName, int recordId, ChangeType changeType)
        {
            this.queue.Send(new
            {
                CompanyFile = this.companyFile,
                EntityName = entityName,
                RecordId = recordId,
                ChangeType = changeType.ToString(),
                DateOccurred = DateTime.UtcNow
            });
        }
    }
}
