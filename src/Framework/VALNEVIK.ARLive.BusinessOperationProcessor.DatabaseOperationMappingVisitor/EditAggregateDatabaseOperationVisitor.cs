/*
 * When a saved business event is edited, compares the line saves under its node with the lines
 * stored in the database. It adds a delete for each stored line that is no longer saved.
 */
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.DatabaseOperationMappingVisitor
{
    /// <summary>When a saved business event is edited, deletes the saved lines that the edited event no longer has.</summary>
    public class EditAggregateDatabaseOperationVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            // New events are skipped because they have no stored lines to remove.
            if (!(node.Item is SaveEntityOperation<BusinessEventEntity> save) || save.Entity.IsNew)
            {
                return;
            }

            // The lines being kept are those whose save operations are children of this node.
            var keptLineIds = node.Children.Select(c => c.Item).OfType<SaveEntityOperation<BusinessEventLineEntity>>().Select(l => l.Entity.RecordId).ToList();
            var executionContext = node.GetExecutionContext();
            foreach (var line in executionContext.Connection.Table<BusinessEventLineEntity>()
                .Where(l => l.BusinessEventId == save.Entity.RecordId && !keptLineIds.Contains(l.RecordId)))
            {
                node.AddChild(new DeleteEntityOperation<BusinessEventLineEntity>(line));
            }
        }
    }
}
