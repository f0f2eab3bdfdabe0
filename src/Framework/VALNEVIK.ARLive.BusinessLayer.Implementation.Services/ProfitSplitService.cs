/*
 * Builds insert, update and delete operations for a profit split and its allocations and adds them
 * to a business operation tree. Insert and update share Save. Save adds the split's operation to
 * the tree and puts each allocation's operation under it as a child. Saved allocations that the
 * edited split no longer lists get delete operations at the tree's top level. Deleting a split
 * adds one delete for the split and one for each of its allocations, all as siblings.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>
    /// Adds the operations that save or delete a profit split with its allocations to a business operation tree. An
    /// edited split is written over its saved version: allocations it no longer has are deleted.
    /// </summary>
    public class ProfitSplitService
    {
        public void InsertItem(Tree<IBusinessOperation> tree, IProfitSplit item)
        {
            Save(tree, item, null);
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, IProfitSplit item, IProfitSplit savedItem)
        {
            Save(tree, item, savedItem);
        }

        public void DeleteItem(Tree<IBusinessOperation> tree, IProfitSplit item)
        {
            tree.AddChild(new DeleteBusinessOperation<ProfitSplitEntity>(new ProfitSplitEntity { RecordId = item.Id, IsNew = false }));
            DeleteAllocations(tree, item.ProfitSplitAllocations);
        }

        private static void Save(Tree<IBusinessOperation> tree, IProfitSplit item, IProfitSplit savedItem)
        {
            // With no saved version the record id is 0 and the entity is new; otherwise the saved
            // id is reused so the update hits the same row.
            var entity = new ProfitSplitEntity { RecordId = savedItem?.Id ?? 0, IsNew = savedItem == null, Name = item.Name, FinancialYear = item.FinancialYear };
            var node = tree.AddChild(Operation<IProfitSplit>(entity, savedItem));
            // Saved allocations keyed by id; whatever is left after the loop is what the edit
            // dropped. ToDictionary throws if two saved allocations share an id.
            var savedAllocations = savedItem?.ProfitSplitAllocations.ToDictionary(a => a.Id) ?? new Dictionary<int, IProfitSplitAllocation>();
            foreach (var allocation in item.ProfitSplitAllocations)
            {
                // An allocation whose id matches no saved one is inserted; a match is updated.
                savedAllocations.TryGetValue(allocation.Id, out var savedAllocation);
                var allocationEntity = new ProfitSplitAllocationEntity
                {
                    RecordId = savedAllocation?.Id ?? 0,
                    IsNew = savedAllocation == null,
                    AccountId = allocation.AccountId,
                    Percentage = allocation.Percentage
                };
                entity.ProfitSplitAllocations.Add(allocationEntity);
                node.AddChild(Operation<IProfitSplitAllocation>(allocationEntity, savedAllocation));
                // Removing each matched id leaves only the dropped allocations. Example: saved ids
                // 4, 5, 6 and edited ids 4, 6 leave 5, which is then deleted.
                savedAllocations.Remove(allocation.Id);
            }

            DeleteAllocations(tree, savedAllocations.Values);
        }

        private static IBusinessOperation Operation<T>(T entity, T savedItem) where T : class
        {
            // An insert when nothing was saved, else an update that also carries the saved
            // version.
            return savedItem == null ? new InsertBusinessOperation<T>(entity) : new UpdateBusinessOperation<T>(entity, savedItem);
        }

        private static void DeleteAllocations(Tree<IBusinessOperation> tree, IEnumerable<IProfitSplitAllocation> allocations)
        {
            foreach (var allocation in allocations.ToList())
            {
                tree.AddChild(new DeleteBusinessOperation<ProfitSplitAllocationEntity>(new ProfitSplitAllocationEntity { RecordId = allocation.Id, IsNew = false }));
            }
        }
    }
}
