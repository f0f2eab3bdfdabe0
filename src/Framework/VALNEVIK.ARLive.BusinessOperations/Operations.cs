using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>A request to send the container's e-mail through the "Popeye" e-mail service.</summary>
    public class SendEmailRequestBusinessOperation : IBusinessOperation
    {
        public SendEmailRequestBusinessOperation(ConfigurationSettings configuration, IEmailContainer container, Guid dataFileGuid, string productVersion)
        {
            this.Configuration = configuration;
            this.Container = container;
            this.DataFileGuid = dataFileGuid;
            this.ProductVersion = productVersion;
        }

        public ConfigurationSettings Configuration { get; }

        public IEmailContainer Container { get; }

        public Guid DataFileGuid { get; }

        public string ProductVersion { get; }
    }

    public class SendEmailResponseViaPopeyeBusinessOperation : IBusinessOperation
    {
        public SendEmailResponseViaPopeyeBusinessOperation(IEmailContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IEmailContainerResult ContainerResult { get; }
    }

    /// <summary>A request for the data file's sent-e-mail log from the "Popeye" e-mail service.</summary>
    public class GetSentEmailsLogBusinessOperation : IBusinessOperation
    {
        public GetSentEmailsLogBusinessOperation(ConfigurationSettings configuration, string dataFileGuid, ISentEmailLogContainer container)
        {
            this.Configuration = configuration;
            this.DataFileGuid = dataFileGuid;
            this.Container = container;
        }

        public ConfigurationSettings Configuration { get; }

        public string DataFileGuid { get; }

        public ISentEmailLogContainer Container { get; }
    }

    public class GetEmailLogViaPopeyeBusinessOperation : IBusinessOperation
    {
        public GetEmailLogViaPopeyeBusinessOperation(ISentEmailLogContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public ISentEmailLogContainerResult ContainerResult { get; }
    }

    public class GetFeatureSettingsBusinessOperation : IBusinessOperation
    {
        public GetFeatureSettingsBusinessOperation(ConfigurationSettings configuration, IFeatureToggleContainer container, bool isCloudCompanyFile)
        {
            this.Configuration = configuration;
            this.Container = container;
            this.IsCloudCompanyFile = isCloudCompanyFile;
        }

        public ConfigurationSettings Configuration { get; }

        public IFeatureToggleContainer Container { get; }

        public bool IsCloudCompanyFile { get; }
    }

    public class GetFeatureSettingsViaFeatureToggleServiceBusinessOperation : IBusinessOperation
    {
        public GetFeatureSettingsViaFeatureToggleServiceBusinessOperation(IFeatureToggleContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IFeatureToggleContainerResult ContainerResult { get; }
    }

    /// <summary>Invoice e-mails to put on the online e-mail queue.</summary>
    public class EmailRequestBusinessOperation : IBusinessOperation
    {
        public EmailRequestBusinessOperation(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties)
        {
            this.DataFileGuid = dataFileGuid;
            this.CompanyName = companyName;
            this.EmailDetails = emailDetails;
            this.EmailProperties = emailProperties;
        }

        public Guid DataFileGuid { get; }

        public string CompanyName { get; }

        public IEnumerable<IEmailDetails> EmailDetails { get; }

        public IEmailProperties EmailProperties { get; }
    }

    /// <summary>E-mail and SMS notifications to put on the online e-mail queue.</summary>
    public class NotificationRequestBusinessOperation : IBusinessOperation
    {
        public NotificationRequestBusinessOperation(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails)
        {
            this.DataFileGuid = dataFileGuid;
            this.NotificationDetails = notificationDetails;
        }

        public Guid DataFileGuid { get; }

        public IEnumerable<INotificationDetails> NotificationDetails { get; }
    }
}
