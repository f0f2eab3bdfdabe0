/*
 * Merges operations in a database operation tree that act on the same target object with the same
 * operation type. The first one met is kept and takes over the children of the later ones, and
 * each later duplicate is removed from its parent.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.DatabaseOperationMappingVisitor
{
    /// <summary>Merges the operations that write the same entity twice into the first of them, which takes the children of the others.</summary>
    public class CoalesceNodesVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            // Only the root does the work, since walking Nodes() from it covers the whole tree.
            if (node.Parent != null)
            {
                return;
            }

            // The key pairs the target object with the concrete operation type, so a save and a
            // delete of one entity stay separate.
            var first = new Dictionary<(object, System.Type), Tree<IDatabaseCommandOperation>>();
            // ToList takes a snapshot because nodes are removed from the tree inside the loop.
            foreach (var current in node.Nodes().Where(n => n.Item is IEntityOperation).ToList())
            {
                var key = ((object)((IEntityOperation)current.Item).Target, current.Item.GetType());
                if (!first.TryGetValue(key, out var kept))
                {
                    first[key] = current;
                    continue;
                }

                // Children are copied to a list first because moving them changes
                // current.Children.
                foreach (var child in current.Children.ToList())
                {
                    kept.AddChild(child);
                }

                // The duplicate is removed only after its children have moved, so none are lost.
                current.Parent.RemoveChild(current);
            }
        }
    }
}
