/*
 * Builds summary projections for saved business events of one type, optionally limited by date
 * range and card, and ordered by date. It loads the events, groups their lines by event to work
 * out one amount per event, and maps each event into a dynamic projection of the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    /// <summary>The saved, non-system business events of one type, within the dates and of the card given, by date.</summary>
    internal static class BusinessEventSummaryQuery
    {
        public static IList<T> Query<T>(IExecutionContext executionContext, byte type, DateTime? dateFrom, DateTime? dateTo, int? cardId)
            where T : IBusinessEventSummaryProjection
        {
            var events = executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == type && !e.IsSystem
                    && (dateFrom == null || e.DateOccurred >= dateFrom)
                    && (dateTo == null || e.DateOccurred <= dateTo)
                    && (cardId == null || e.CardId == cardId))
                .OrderBy(e => e.DateOccurred)
                .ToList();
            var ids = events.Select(e => e.RecordId).ToList();
            // The larger side: the lines alone when the bank or creditor side is the event's own account, else that side's line.
            var totals = executionContext.Connection.Table<BusinessEventLineEntity>()
                .Where(l => ids.Contains(l.BusinessEventId))
                .GroupBy(l => l.BusinessEventId)
                .ToDictionary(g => g.Key, g => Math.Max(g.Where(l => l.IsCredit).Sum(l => l.Amount), g.Where(l => !l.IsCredit).Sum(l => l.Amount)));

            return events.Select(e =>
            {
                var projection = ARLiveDynamicType<T>.NewInstance();
                projection.Id = e.RecordId;
                projection.LifecycleUid = e.LifecycleUid.GetValueOrDefault();
                projection.Description = e.Description;
                projection.DateOccurred = e.DateOccurred;
                projection.CardId = e.CardId;
                // An event with no lines gets an amount of zero.
                projection.Amount = totals.TryGetValue(e.RecordId, out var total) ? total : 0m;
                return projection;
            }).ToList();
        }
    }
}
