// Stand-in for the API server that hosts this library: the execution context it hands to each service call (connection, licence, configuration, emitter).
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.Utilities.EventEmitter;

namespace VALNEVIK.ARLive.API
{
    public interface IExecutionContext
    {
        CompanyFile Connection { get; }

        IEventEmitter EventEmitter { get; }

        Licence Licence { get; }

        bool IsCloudCompanyFile { get; }

        ConfigurationSettings Configuration { get; }

        /// <summary>The data file's id in the cloud: unless the host sets it, the licence's data file id when the file is a cloud file.</summary>
        Guid? CloudDataFileGuid { get; }

        /// <summary>The version of the application the user runs, sent to the super portal.</summary>
        string ApplicationVersion { get; }

        string CompanyName { get; }

        /// <summary>The signed-in user.</summary>
        Guid AuthenticationUserId { get; }
    }

    public class Licence
    {
        public Guid? DataFileGuid { get; set; }

        public string SerialNumber { get; set; }

        public ProductProfile ProductProfile { get; set; }

        public string ProductVersion { get; set; }
    }

    public class ConfigurationSettings
    {
        /// <summary>The "Popeye" gateway: online invoices and pay-bill-online data.</summary>
        public string PopeyeApiUrl { get; set; }

        public string MerchantServiceUrl { get; set; }

        public string PaymentIdentificationServiceUrl { get; set; }

        public TrinityConfigurationSettings TrinityConfigurationSettings { get; set; } = new TrinityConfigurationSettings();

        /// <summary>The URL of the online e-mail queue.</summary>
        public string OnlineEmailQueueName { get; set; }

        /// <summary>The queue's shared access signature, sent as the query string.</summary>
        public string OnlineEmailQueueCredentails { get; set; }

        public string FeatureFlagServiceUrl { get; set; }

        /// <summary>The Single Touch Payroll gateway: where pay events are sent.</summary>
        public string PayEventUrl { get; set; }

        public int HttpRequestTimeoutSeconds { get; set; } = 30;

        /// <summary>The gateway's businesses, ending in "/businesses/": pay run status and business details under it.</summary>
        public string StpPayEventStatusUrl { get; set; }

        public string StpReadinessCheckUrl { get; set; }

        public string StpDataValidationUrl { get; set; }

        /// <summary>Where pending pay events are uploaded.</summary>
        public string PayEventUploaderUrl { get; set; }

        public int PayEventUploaderTimeoutSeconds { get; set; } = 30;

        /// <summary>The super portal (LiveSuper/MSuper).</summary>
        public string LiveSuperApiUrl { get; set; }

        /// <summary>The URL of the audit-notification queue.</summary>
        public string AuditNotificationQueueUrl { get; set; }
    }

    public class ExecutionContext : IExecutionContext
    {
        private Guid? cloudDataFileGuid;

        public CompanyFile Connection { get; set; }

        public IEventEmitter EventEmitter { get; set; }

        public Licence Licence { get; set; }

        public bool IsCloudCompanyFile { get; set; }

        public ConfigurationSettings Configuration { get; set; } = new ConfigurationSettings();

        public Guid? CloudDataFileGuid
        {
            get { return this.cloudDataFileGuid ?? (this.IsCloudCompanyFile ? this.Licence?.DataFileGuid : null); }
            set { this.cloudDataFileGuid = value; }
        }

        public string ApplicationVersion { get; set; } = "2026.11.1.4";

        public string CompanyName { get; set; }

        public Guid AuthenticationUserId { get; set; }
    }

    public class ProductProfile
    {
        public Huxley.API.Offline.Enumerations.ComplianceRegion ComplianceRegion { get; set; }
    }

    /// <summary>Where the Trinity document service (SmartBills) is and the key it is called with.</summary>
    public class TrinityConfigurationSettings
    {
        public string TrinityApiDeveloperKey { get; set; }

        public string TrinityApiUrl { get; set; }

        public TimeSpan? RequestTimeout { get; set; }
    }
}
