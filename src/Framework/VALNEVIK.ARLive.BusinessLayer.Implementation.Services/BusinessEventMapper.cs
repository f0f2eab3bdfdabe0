/*
 * Map copies a saved event's header fields into a new T, then copies each line row, in LineNumber
 * order, into a line made by the caller's factory.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public static class BusinessEventMapper
    {
        /// <summary>Maps a saved BusinessEvent row with its line rows to a business event of type T; newLine makes the line of each row.</summary>
        public static T Map<T>(BusinessEventEntity entity, Func<BusinessEventLineEntity, BusinessEventLine> newLine) where T : BusinessEvent, new()
        {
            // FirstLoadedDateOccurred starts equal to DateOccurred. A null Uid or LifecycleUid
            // becomes Guid.Empty rather than null.
            var result = new T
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
                Uid = entity.Uid.GetValueOrDefault(),
                LifecycleUid = entity.LifecycleUid.GetValueOrDefault(),
                AccountId = entity.AccountId
            };
            // Sorting by LineNumber makes Lines follow the saved order whatever order the row
            // collection is in.
            foreach (var line in entity.BusinessEventLines.OrderBy(l => l.LineNumber))
            {
                // The factory chooses the concrete line type. Any of the fields below that the
                // factory sets are overwritten by the row's values.
                var mapped = newLine(line);
                mapped.Id = line.RecordId;
                mapped.AccountId = line.AccountId;
                mapped.Amount = line.Amount;
                mapped.IsCredit = line.IsCredit;
                mapped.JobId = line.JobId;
                mapped.TaxCodeId = line.TaxCodeId;
                mapped.Memo = line.Memo;
                result.Lines.Add(mapped);
            }

            return result;
        }
    }
}
