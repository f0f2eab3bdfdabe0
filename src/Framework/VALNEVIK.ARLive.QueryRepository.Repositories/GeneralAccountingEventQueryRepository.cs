using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class GeneralAccountingEventQueryRepository
    {
        /// <summary>The general journals of the given ids, by id.</summary>
        public IDictionary<int, ISAPIGeneralAccountingEvent> GetGeneralAccountingEventByEventIds(IExecutionContext executionContext, int[] eventIds)
        {
            return new BusinessEventQueryRepository().GetBusinessEventByEventIds(executionContext, eventIds).Values
                .Where(e => e.Type == (byte)BusinessEventType.General)
                .ToDictionary(e => e.RecordId, e => (ISAPIGeneralAccountingEvent)GeneralAccountingService.MapToGeneralAccountingEvent(e));
        }

        /// <summary>The system adjustment events (currency revaluations) dated on or after the date.</summary>
        public IEnumerable<ISAPIGeneralAccountingEvent> GetBulkAdjustmentEventByBusinessEventDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetGeneralEvents(executionContext, e => e.IsSystem && e.ForeignCurrencyId.HasValue && e.DateOccurred >= date);
        }

        /// <summary>The system profit-and-loss (year-end) journals dated on or after the date.</summary>
        public IEnumerable<ISAPIGeneralAccountingEvent> GetBulkProfitAndLossJournalTransactionByDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetGeneralEvents(executionContext, e => e.IsSystem && !e.ForeignCurrencyId.HasValue && e.DateOccurred >= date);
        }

        private IEnumerable<ISAPIGeneralAccountingEvent> GetGeneralEvents(IExecutionContext executionContext, Func<BusinessEventEntity, bool> filter)
        {
            var ids = executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == (byte)BusinessEventType.General && filter(e))
                .Select(e => e.RecordId)
                .ToArray();
            return this.GetGeneralAccountingEventByEventIds(executionContext, ids).Values.ToList();
        }

        public IEnumerable<ISAPIGeneralAccountingEvent> GetAdjustmentEventByBusinessEventDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetBulkAdjustmentEventByBusinessEventDate(executionContext, date);
        }

        public IEnumerable<ISAPIGeneralAccountingEvent> GetProfitAndLossJournalTransactionByDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetBulkProfitAndLossJournalTransactionByDate(executionContext, date);
        }
    }
}
