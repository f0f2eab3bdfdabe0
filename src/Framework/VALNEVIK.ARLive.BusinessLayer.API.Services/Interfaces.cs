using System.Collections.Generic;
using System;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services
{
    public interface ILinkedDocumentService
    {
        ITrinityConfiguration GetTrinityConfiguration(IExecutionContext executionContext);
    }

    public interface IEmailInvoiceService
    {
        void SendEmails(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties);
    }

    public interface INotificationService
    {
        void SendNotifications(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails);
    }
}
