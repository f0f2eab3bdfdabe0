using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Entities;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class InventoryPoolService
    {
        /// <summary>A copy of the saved pool that the inventory visitor may move and save.</summary>
        public static ISAPIInventoryPool Map(IInventoryPoolProjection pool)
        {
            return new InventoryPoolEntity { IsNew = false, RecordId = pool.Id, ItemId = pool.ItemId, QuantityOnHand = pool.QuantityOnHand };
        }
    }
}
