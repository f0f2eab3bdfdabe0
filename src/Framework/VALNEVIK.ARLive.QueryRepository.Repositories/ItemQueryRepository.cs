/*
 * Fetches the items whose record ids are in the array, as projections keyed by id; unknown ids are
 * skipped.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ItemQueryRepository
    {
        public IDictionary<int, IItemProjection> GetByIds(IExecutionContext executionContext, int[] ids)
        {
            // No inventoried filter applies here, unlike InventoryItemQueryRepository.
            return executionContext.Connection.Table<ItemEntity>()
                .Where(i => ids.Contains(i.RecordId))
                .ToDictionary(i => i.RecordId, i => (IItemProjection)i);
        }
    }
}
