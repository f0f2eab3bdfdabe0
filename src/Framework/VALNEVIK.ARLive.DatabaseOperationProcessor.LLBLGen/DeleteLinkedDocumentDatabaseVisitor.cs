/*
 * Rewrites each linked document delete that carries only a DocumentId into one delete per stored
 * row with that DocumentId, placed beside the original under the same parent.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>Turns each delete of a linked document given by its DocumentId into deletes of the rows that hold that document.</summary>
    public class DeleteLinkedDocumentDatabaseVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        private readonly IExecutionContext executionContext;

        public DeleteLinkedDocumentDatabaseVisitor(IExecutionContext executionContext)
        {
            this.executionContext = executionContext;
        }

        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            // RecordId 0 marks a delete by DocumentId; a delete that names a stored row passes
            // through unchanged.
            if (!(node.Item is DeleteEntityOperation<LinkedDocumentEntity> delete) || delete.Entity.RecordId != 0)
            {
                return;
            }

            foreach (var row in this.executionContext.Connection.Table<LinkedDocumentEntity>().Where(d => d.DocumentId == delete.Entity.DocumentId))
            {
                node.Parent.AddChild(new DeleteEntityOperation<LinkedDocumentEntity>(row));
            }

            // The placeholder is removed because it names no row; with no matching rows the delete
            // simply disappears. The node must have a parent.
            node.Parent.RemoveChild(node);
        }
    }
}
