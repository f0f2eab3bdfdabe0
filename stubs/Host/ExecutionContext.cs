// Stand-in for the API server that hosts this library: the execution context it hands to each job (connection, licence, configuration, emitter).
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

        /// <summary>The data file's id in the cloud: the licence's data file id when the file is a cloud file.</summary>
        Guid? CloudDataFileGuid { get; }
    }

    public class Licence
    {
        public Guid? DataFileGuid { get; set; }

        public string SerialNumber { get; set; }

        public string ProductVersion { get; set; }
    }

    public class ConfigurationSettings
    {
        /// <summary>The URL of the online e-mail queue.</summary>
        public string OnlineEmailQueueName { get; set; }

        /// <summary>The queue's shared access signature, sent as the query string.</summary>
        public string OnlineEmailQueueCredentails { get; set; }

        public string PopeyeServiceUrl { get; set; }

        public string FeatureFlagServiceUrl { get; set; }
    }

    public class ExecutionContext : IExecutionContext
    {
        public CompanyFile Connection { get; set; }

        public IEventEmitter EventEmitter { get; set; }

        public Licence Licence { get; set; }

        public bool IsCloudCompanyFile { get; set; }

        public ConfigurationSettings Configuration { get; set; } = new ConfigurationSettings();

        public Guid? CloudDataFileGuid
        {
            get { return this.IsCloudCompanyFile ? this.Licence?.DataFileGuid : null; }
        }
    }
}
