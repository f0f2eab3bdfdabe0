using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.Notification
{
    public enum EmailResourceType
    {
        Invoice,
        InvoiceReminder,
        BusinessReminder,
    }

    public interface IEmailMessage
    {
        IList<string> To { get; set; }

        string Subject { get; set; }

        string Body { get; set; }
    }

    public interface ISmsMessage
    {
        string PhoneNumber { get; set; }

        string Text { get; set; }
    }

    /// <summary>One notification: an e-mail, an SMS or both, about a resource of the given type.</summary>
    public interface INotificationDetails
    {
        EmailResourceType ResourceType { get; set; }

        IEmailMessage EmailMessage { get; set; }

        ISmsMessage SmsMessage { get; set; }
    }
}
