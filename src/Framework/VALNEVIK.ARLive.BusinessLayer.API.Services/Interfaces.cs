using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services
{
    public interface IEmailInvoiceService
    {
        void SendEmails(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties);
    }

    public interface INotificationService
    {
        void SendNotifications(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails);
    }
}
