/*
 * Extends every account delete in a database operation tree with deletes of the identifier
 * sequences whose AccountId is the deleted account's RecordId.
 */
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>When accounts are deleted, deletes the identifier sequences that number their transactions (cheque numbers and the like) with them.</summary>
    public class BulkDeleteAggregateDatabaseOperationVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            if (!(node.Item is DeleteEntityOperation<AccountEntity> delete))
            {
                return;
            }

            var executionContext = node.GetExecutionContext();
            // The connection comes from the node's execution context; each matching sequence
            // becomes a child delete under the account delete, and an account with no sequences
            // gets no children.
            foreach (var sequence in executionContext.Connection.Table<IdentifierSequenceEntity>().Where(s => s.AccountId == delete.Entity.RecordId))
            {
                node.AddChild(new DeleteEntityOperation<IdentifierSequenceEntity>(sequence));
            }
        }
    }
}
