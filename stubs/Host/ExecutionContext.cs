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
    }

    public class Licence
    {
        public Guid? DataFileGuid { get; set; }
    }

    public class ConfigurationSettings
    {
        public TrinityConfigurationSettings TrinityConfigurationSettings { get; set; } = new TrinityConfigurationSettings();
    }

    public class ExecutionContext : IExecutionContext
    {
        public CompanyFile Connection { get; set; }

        public IEventEmitter EventEmitter { get; set; }

        public Licence Licence { get; set; }

        public bool IsCloudCompanyFile { get; set; }

        public ConfigurationSettings Configuration { get; set; } = new ConfigurationSettings();
    }

    /// <summary>Where the Trinity document service (SmartBills) is and the key it is called with.</summary>
    public class TrinityConfigurationSettings
    {
        public string TrinityApiDeveloperKey { get; set; }

        public string TrinityApiUrl { get; set; }

        public TimeSpan? RequestTimeout { get; set; }
    }
}
