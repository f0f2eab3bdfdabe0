using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.API.Container.Services
{
    public interface IRecordJournalContainerResult : IContainerResult
    {
        IEnumerable<int> RecordJournalIds { get; set; }

        int UpdatedRecordJournalId { get; set; }
    }

    public interface IRecordJournalContainerService : IContainerService<IRecordJournalContainer, IRecordJournalContainerResult>
    {
    }

    public interface IEmailContainer : IObjectContainer
    {
        IEmailMessage EmailMessage { get; set; }
    }

    public interface IEmailContainerResult : IContainerResult
    {
        bool IsAccepted { get; set; }

        string MessageUid { get; set; }
    }

    public interface IEmailContainerService : IContainerService<IEmailContainer, IEmailContainerResult>
    {
    }

    /// <summary>The e-mail of one invoice (sale event).</summary>
    public interface IEmailDetails
    {
        int SaleEventId { get; set; }

        IEmailMessage EmailMessage { get; set; }
    }

    public interface IEmailProperties
    {
        string SenderName { get; set; }

        string ReplyToEmailAddress { get; set; }
    }

    public interface IEmailInvoiceContainer : IObjectContainer
    {
        string CompanyName { get; set; }

        IEnumerable<IEmailDetails> EmailInvoiceDetails { get; set; }

        IEmailProperties EmailProperties { get; set; }
    }

    public interface IEmailInvoiceContainerResult : IContainerResult
    {
        bool WasSent { get; }
    }

    public interface IEmailInvoiceContainerService : IContainerService<IEmailInvoiceContainer, IEmailInvoiceContainerResult>
    {
    }

    public interface INotificationContainer : IObjectContainer
    {
        IEnumerable<INotificationDetails> NotificationDetails { get; set; }
    }

    public interface INotificationContainerResult : IContainerResult
    {
        bool WasSent { get; }
    }

    public interface INotificationContainerService : IContainerService<INotificationContainer, INotificationContainerResult>
    {
    }

    public interface ISentEmailLogContainer : IObjectContainer
    {
    }

    public interface ISentEmailLogContainerResult : IContainerResult
    {
        IList<ISentEmailLogProjection> SentEmailLogProjections { get; set; }
    }

    public interface ISentEmailLogContainerService : IContainerService<ISentEmailLogContainer, ISentEmailLogContainerResult>
    {
    }

    public interface IFeatureToggleContainer : IObjectContainer
    {
        string Feature { get; set; }

        string Identifier { get; set; }
    }

    public interface IFeatureToggleContainerResult : IContainerResult
    {
        string Feature { get; set; }

        IDictionary<string, string> Settings { get; set; }
    }

    public interface IFeatureToggleContainerService : IContainerService<IFeatureToggleContainer, IFeatureToggleContainerResult>
    {
    }

    public interface ICompanySendEmailProfileContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface ICompanySendEmailProfileContainerResult : IContainerResult
    {
        ICompanySendEmailProfile CompanySendEmailProfile { get; set; }

        IEnumerable<ICompanySendEmailProfile> CompanySendEmailProfiles { get; set; }
    }

    public interface ICompanySendEmailProfileContainerService : IContainerService<ICompanySendEmailProfileContainer, ICompanySendEmailProfileContainerResult>
    {
    }

    public interface IPreferencesContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface IPreferencesContainerResult : IContainerResult
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface IPreferencesContainerService : IContainerService<IPreferencesContainer, IPreferencesContainerResult>
    {
    }
}
