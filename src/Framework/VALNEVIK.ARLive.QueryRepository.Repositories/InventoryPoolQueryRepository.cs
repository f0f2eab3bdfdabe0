/*
 * Reads inventory pools as dictionaries of projections, selected either by the items they belong
 * to or by pool type.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class InventoryPoolQueryRepository
    {
        /// <summary>The pools of the given items, by item id.</summary>
        public IDictionary<int, IInventoryPoolProjection> GetPoolsByItemId(IExecutionContext executionContext, int[] itemIds)
        {
            // Keyed by ItemId, so ToDictionary throws ArgumentException if two requested items
            // share a pool row's item id. Items with no pool are absent from the result.
            return executionContext.Connection.Table<InventoryPoolEntity>()
                .Where(p => itemIds.Contains(p.ItemId))
                .ToDictionary(p => p.ItemId, p => (IInventoryPoolProjection)p);
        }

        /// <summary>
        /// With params, callers can list types one by one, and passing none gives an empty result.
        /// The result is keyed by the pool's own record id, unlike GetPoolsByItemId.
        /// </summary>
        public IDictionary<int, IInventoryPoolProjection> GetPoolsByType(IExecutionContext executionContext, params InventoryPoolType[] poolTypes)
        {
            return executionContext.Connection.Table<InventoryPoolEntity>().Where(e => poolTypes.Contains(e.PoolType)).ToDictionary(e => e.RecordId, e => (IInventoryPoolProjection)e);
        }
    }
}
