/*
 * Sends every invoice e-mail as its own queue message. Each message carries the file guid, the
 * company name, that detail's sale event id and message, and the e-mail properties shared by all
 * the messages.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartInvoices
{
    /// <summary>Puts invoice e-mails on the online e-mail queue, one message each.</summary>
    public class EmailInvoiceService : OnlineEmailQueueService, IEmailInvoiceService
    {
        public EmailInvoiceService(string onlineEmailQueueName, string onlineEmailQueueCredentials)
            : base(onlineEmailQueueName, onlineEmailQueueCredentials)
        {
        }

        public void SendEmails(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties)
        {
            // An empty emailDetails enqueues nothing. Messages are enqueued one at a time, so a
            // failure partway through leaves the earlier ones already queued.
            foreach (var details in emailDetails)
            {
                this.Enqueue(new
                {
                    DataFileGuid = dataFileGuid,
                    CompanyName = companyName,
                    details.SaleEventId,
                    details.EmailMessage,
                    EmailProperties = emailProperties
                });
            }
        }
    }
}
