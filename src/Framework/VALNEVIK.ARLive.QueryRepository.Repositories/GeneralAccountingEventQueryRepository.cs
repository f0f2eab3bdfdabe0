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

        /// <summary>The system adjustment events that a business event of the date affects.</summary>
        public IEnumerable<ISAPIGeneralAccountingEvent> GetAdjustmentEventByBusinessEventDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetBulkAdjustmentEventByBusinessEventDate(executionContext, date);
        }

        /// <summary>The system profit-and-loss journals that a business event of the date affects.</summary>
        public IEnumerable<ISAPIGeneralAccountingEvent> GetProfitAndLossJournalTransactionByDate(IExecutionContext executionContext, DateTime date)
        {
            return this.GetBulkProfitAndLossJournalTransactionByDate(executionContext, date);
        }

        /// <summary>The year-end journals of the last start of a new financial year: those dated the day before the current year starts.</summary>
        public IEnumerable<ISAPIGeneralAccountingEvent> GetStartNewFinancialYearAdjustmentEvents(IExecutionContext executionContext)
        {
            var lastDayOfPreviousYear = new AccountingPropertiesQueryRepository().GetFirstOrDefault(executionContext).StartOfFinancialYear.AddDays(-1);
            return this.GetGeneralEvents(executionContext, e => e.IsSystem && !e.ForeignCurrencyId.HasValue && e.DateOccurred.Date == lastDayOfPreviousYear);
        }

        /// <summary>The day after the year-end journals that closed the year before the previous one; null when there are none.</summary>
        public DateTime? GetStartOfPreviousFinancialYearDate(IExecutionContext executionContext)
        {
            var lastDayOfPreviousYear = new AccountingPropertiesQueryRepository().GetFirstOrDefault(executionContext).StartOfFinancialYear.AddDays(-1);
            return executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == (byte)BusinessEventType.General && e.IsSystem && !e.ForeignCurrencyId.HasValue && e.DateOccurred.Date < lastDayOfPreviousYear)
                .Select(e => (DateTime?)e.DateOccurred.Date.AddDays(1))
                .Max();
        }
    }
}
