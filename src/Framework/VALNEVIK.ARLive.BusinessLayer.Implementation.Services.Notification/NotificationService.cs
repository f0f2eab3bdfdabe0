/*
 * Sends notifications through the inherited online e-mail queue, which is built from the queue
 * name and credentials. Each detail becomes its own message holding the data file guid, resource
 * type, e-mail and SMS message, so an empty sequence enqueues nothing. NotificationCommonValues
 * lists the resource types counted as reminders.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.Notification
{
    /// <summary>Puts e-mail and SMS notifications on the online e-mail queue, one message each.</summary>
    public class NotificationService : OnlineEmailQueueService, INotificationService
    {
        public NotificationService(string queueName, string queueCredentials) : base(queueName, queueCredentials)
        {
        }

        public void SendNotifications(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails)
        {
            foreach (var details in notificationDetails)
            {
                this.Enqueue(new
                {
                    DataFileGuid = dataFileGuid,
                    details.ResourceType,
                    details.EmailMessage,
                    details.SmsMessage
                });
            }
        }
    }

    public static class NotificationCommonValues
    {
        /// <summary>Reminders, whose e-mail subject and body the queue's reminder service writes.</summary>
        public static readonly IReadOnlyCollection<EmailResourceType> ReminderResourceTypes = new[] { EmailResourceType.InvoiceReminder, EmailResourceType.BusinessReminder };
    }
}
