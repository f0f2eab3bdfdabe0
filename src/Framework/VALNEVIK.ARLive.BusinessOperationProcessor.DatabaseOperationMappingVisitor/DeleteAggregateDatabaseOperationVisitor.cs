/*
 * When a business event is deleted, adds a delete operation for each of its saved lines as a child
 * of the event's delete node.
 */
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.DatabaseOperationMappingVisitor
{
    /// <summary>When a business event is deleted, deletes its saved lines with it.</summary>
    public class DeleteAggregateDatabaseOperationVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            if (!(node.Item is DeleteEntityOperation<BusinessEventEntity> delete))
            {
                return;
            }

            var executionContext = node.GetExecutionContext();
            // Lines are found through the database connection by the event's RecordId; an event
            // with no saved lines gets no children.
            foreach (var line in executionContext.Connection.Table<BusinessEventLineEntity>().Where(l => l.BusinessEventId == delete.Entity.RecordId))
            {
                node.AddChild(new DeleteEntityOperation<BusinessEventLineEntity>(line));
            }
        }
    }
}
