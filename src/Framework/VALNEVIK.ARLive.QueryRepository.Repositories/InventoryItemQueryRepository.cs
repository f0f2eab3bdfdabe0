/*
 * Looks up items by record id and keeps only those flagged as inventoried, returning them as
 * projections keyed by id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class InventoryItemQueryRepository
    {
        /// <summary>The items of the given ids whose stock is kept, by item id.</summary>
        public IDictionary<int, IInventoryItemProjection> GetInventoryItemsByItemIds(IExecutionContext executionContext, int[] itemIds)
        {
            // Ids that match no item, or that match a non-inventoried one, are left out of the
            // result. An empty id array gives an empty dictionary.
            return executionContext.Connection.Table<ItemEntity>()
                .Where(i => i.IsInventoried && itemIds.Contains(i.RecordId))
                .ToDictionary(i => i.RecordId, i => (IInventoryItemProjection)i);
        }
    }
}
