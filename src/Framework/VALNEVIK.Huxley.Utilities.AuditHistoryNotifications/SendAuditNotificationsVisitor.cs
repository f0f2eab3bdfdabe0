/*
 * Walked over a tree of business operations, it reports each aggregate operation on an EntityBase2
 * row to the audit notifier. It always passes the record id given at construction, not the row's
 * own.
 */
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.Huxley.Utilities.AuditHistoryNotifications
{
    /// <summary>Notifies the audit history of each saved or deleted row of the tree; the row saved is the record id given.</summary>
    public class SendAuditNotificationsVisitor : ApplyVisitor<IBusinessOperation>
    {
        private readonly IAuditHistoryNotifier notifier;
        private readonly int recordId;

        public SendAuditNotificationsVisitor(IAuditHistoryNotifier notifier, int recordId)
        {
            this.notifier = notifier;
            this.recordId = recordId;
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is IAggregateOperation operation) || !(operation.Aggregate is SD.LLBLGen.Pro.ORMSupportClasses.EntityBase2 row))
            {
                return;
            }

            // A non-generic operation type makes this throw InvalidOperationException; a generic
            // type other than insert or delete is reported as Modified.
            var kind = node.Item.GetType().GetGenericTypeDefinition();
            var changeType = kind == typeof(InsertBusinessOperation<>) ? ChangeType.Added : kind == typeof(DeleteBusinessOperation<>) ? ChangeType.Deleted : ChangeType.Modified;
            // Every "Entity" in the name is removed, so a name such as "CustomerEntity" is
            // reported as "Customer".
            this.notifier.Notify(row.LLBLGenProEntityName.Replace("Entity", string.Empty), this.recordId, changeType);
        }
    }
}
