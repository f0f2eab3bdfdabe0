using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Utilities.AuditHistoryNotifications
{
    /// <summary>Tells the audit history that a record of the company file was added, changed or deleted.</summary>
    public interface IAuditHistoryNotifier
    {
        void Notify(string entityName, int recordId, ChangeType changeType);
    }

    /// <summary>The company file that audit notifications are about.</summary>
    public class CompanyFileData
    {
        public string CompanyName { get; set; }

        public string ComplianceRegion { get; set; }

        public string DataFileGuid { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>The user who made the change.</summary>
        public string Uid { get; set; }

        public bool IsOnlineFile { get; set; }
    }
}
