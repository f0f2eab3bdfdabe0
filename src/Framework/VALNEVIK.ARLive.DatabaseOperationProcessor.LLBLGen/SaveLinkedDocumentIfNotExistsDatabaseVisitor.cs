/*
 * Runs once, at the tree's root, and removes every new linked document save whose DocumentId is
 * already stored or was inserted earlier in the tree.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>Drops the inserts of linked documents whose document the company file (or an earlier insert) has already.</summary>
    public class SaveLinkedDocumentIfNotExistsDatabaseVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        private readonly IExecutionContext executionContext;

        public SaveLinkedDocumentIfNotExistsDatabaseVisitor(IExecutionContext executionContext)
        {
            this.executionContext = executionContext;
        }

        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            if (node.Parent != null)
            {
                return;
            }

            var known = this.executionContext.Connection.Table<LinkedDocumentEntity>().Select(d => d.DocumentId).ToHashSet();
            // HashSet.Add returns false for a known id, so the first insert of a new id is kept
            // and records it. For example, with A stored and inserts A, B, B, the insert of A and
            // the second B are removed.
            foreach (var insert in node.Nodes().Where(n => n.Item is SaveEntityOperation<LinkedDocumentEntity> save && save.Entity.IsNew
                && !known.Add(save.Entity.DocumentId)).ToList())
            {
                insert.Parent.RemoveChild(insert);
            }
        }
    }
}
