/*
 * Wraps each general accounting event in an insert, update or delete operation, appended to the
 * tree in list order. It also maps a stored business event entity to a GeneralAccountingEvent.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that record, edit and delete general journals to a business operation tree.</summary>
    public class GeneralAccountingService
    {
        public void InsertItems(Tree<IBusinessOperation> tree, List<ISAPIGeneralAccountingEvent> items)
        {
            items.ForEach(item => tree.AddChild(new InsertBusinessOperation<ISAPIGeneralAccountingEvent>(item)));
        }

        public void UpdateItems(Tree<IBusinessOperation> tree, List<ISAPIGeneralAccountingEvent> items,
            IDictionary<int, ISAPIGeneralAccountingEvent> savedItems)
        {
            // Each update is paired with its saved version looked up by Id. savedItems must
            // contain every item's Id, or the indexer throws and the items after it are not added.
            items.ForEach(item => tree.AddChild(new UpdateBusinessOperation<ISAPIGeneralAccountingEvent>(item, savedItems[item.Id])));
        }

        public void DeleteItems(Tree<IBusinessOperation> tree, List<IGeneralAccountingEvent> items)
        {
            items.ForEach(item => tree.AddChild(new DeleteBusinessOperation<IGeneralAccountingEvent>(item)));
        }

        public static GeneralAccountingEvent MapToGeneralAccountingEvent(BusinessEventEntity entity)
        {
            // The line factory ignores the entity line it receives and returns a new
            // BusinessEventLine for the mapper.
            return BusinessEventMapper.Map<GeneralAccountingEvent>(entity, line => new BusinessEventLine());
        }
    }
}
