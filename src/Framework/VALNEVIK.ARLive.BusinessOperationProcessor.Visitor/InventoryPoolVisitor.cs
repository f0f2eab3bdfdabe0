using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Moves the stock of the items on each sale (out) and purchase bill (in) that is saved: each item's pool takes the
    /// change of quantity against the saved original, and is saved with the event.
    /// </summary>
    public class InventoryPoolVisitor : ApplyVisitor<IBusinessOperation>
    {
        /// <summary>The keys under which the container services store the pools of their items, by item id.</summary>
        private static readonly ScopedValues[] PoolKeys =
        {
            ScopedValues.InventoryPoolsByItemIds,
            ScopedValues.InventoryPools,
        };

        private readonly HashSet<ISAPIInventoryPool> moved = new HashSet<ISAPIInventoryPool>();

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is IAggregateOperation operation) || !(operation.Aggregate is BusinessEvent businessEvent)
                || node.Item.GetType().GetGenericTypeDefinition() == typeof(DeleteBusinessOperation<>))
            {
                return;
            }

            var direction = businessEvent is ISaleEvent ? -1 : businessEvent is IPurchaseEvent ? 1 : 0;
            var pools = PoolKeys
                .Select(key => node.GetScopedValue<ScopedValues, IDictionary<int, ISAPIInventoryPool>>(key, false))
                .FirstOrDefault(p => p != null);
            if (direction == 0 || pools == null)
            {
                return;
            }

            var changes = ItemQuantities(businessEvent, direction).Concat(ItemQuantities((BusinessEvent)operation.Original, -direction));
            foreach (var change in changes)
            {
                if (pools.TryGetValue(change.ItemId, out var pool))
                {
                    pool.QuantityOnHand += change.Quantity;
                    if (this.moved.Add(pool))
                    {
                        node.Root.AddChild(new UpdateBusinessOperation<ISAPIInventoryPool>(pool, pool));
                    }
                }
            }
        }

        private static IEnumerable<(int ItemId, decimal Quantity)> ItemQuantities(BusinessEvent businessEvent, int direction)
        {
            return businessEvent == null
                ? Enumerable.Empty<(int, decimal)>()
                : businessEvent.Lines.OfType<IItemLine>().Where(l => l.ItemId.HasValue).Select(l => (l.ItemId.Value, direction * l.Quantity));
        }
    }
}
