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
            items.ForEach(item => tree.AddChild(new UpdateBusinessOperation<ISAPIGeneralAccountingEvent>(item, savedItems[item.Id])));
        }

        public void DeleteItems(Tree<IBusinessOperation> tree, List<IGeneralAccountingEvent> items)
        {
            items.ForEach(item => tree.AddChild(new DeleteBusinessOperation<IGeneralAccountingEvent>(item)));
        }

        public static GeneralAccountingEvent MapToGeneralAccountingEvent(BusinessEventEntity entity)
        {
            return MapToBusinessEvent<GeneralAccountingEvent>(entity);
        }

        /// <summary>A saved business event with its lines, as the business event class of its type.</summary>
        public static TEvent MapToBusinessEvent<TEvent>(BusinessEventEntity entity) where TEvent : BusinessEvent, new()
        {
            var result = new TEvent
            {
                Id = entity.RecordId,
                Type = entity.Type,
                DateOccurred = entity.DateOccurred,
                FirstLoadedDateOccurred = entity.DateOccurred,
                Description = entity.Description,
                Memo = entity.Memo,
                CardId = entity.CardId,
                ForeignCurrencyId = entity.ForeignCurrencyId,
                SourceTemplateId = entity.SourceTemplateId,
                ReversalBusinessEventId = entity.ReversalBusinessEventId,
                IsPreviousFinancialYear = entity.IsPreviousFinancialYear,
                Uid = entity.Uid,
                LifecycleUid = entity.LifecycleUid,
                AccountId = entity.AccountId
            };
            foreach (var line in entity.BusinessEventLines.OrderBy(l => l.LineNumber))
            {
                result.Lines.Add(new BusinessEventLine
                {
                    Id = line.RecordId,
                    AccountId = line.AccountId,
                    Amount = line.Amount,
                    IsCredit = line.IsCredit,
                    JobId = line.JobId,
                    TaxCodeId = line.TaxCodeId,
                    Memo = line.Memo
                });
            }

            return result;
        }
    }
}
