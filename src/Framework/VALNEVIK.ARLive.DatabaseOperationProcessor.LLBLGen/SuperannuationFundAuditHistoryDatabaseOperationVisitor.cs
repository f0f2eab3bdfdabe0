using VALNEVIK.ARLive.BusinessOperationProcessor.DatabaseOperationMappingVisitor;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>
    /// The company file keeps no audit history of its superannuation funds: their changes go to the audit-notification
    /// queue after the commit (SendAuditNotificationsVisitor), so the tree is left unchanged.
    /// </summary>
    public class SuperannuationFundAuditHistoryDatabaseOperationVisitor : PassThroughDatabaseOperationVisitor
    {
    }
}
