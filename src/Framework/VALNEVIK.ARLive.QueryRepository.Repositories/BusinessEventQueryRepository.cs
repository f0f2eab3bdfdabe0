/*
 * Reads saved business events by id or by type and date, the type alone of events by id, and the
 * creation rules tied to events. GetBusinessEventByEventIds loads the matching lines in one query
 * and attaches each event's own lines to its BusinessEventLines. GetBusinessEventsByTypeAndDate
 * finds the ids first and then reuses that method.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class BusinessEventQueryRepository
    {
        /// <summary>The saved business events of the given ids, with their lines.</summary>
        public IDictionary<int, BusinessEventEntity> GetBusinessEventByEventIds(IExecutionContext executionContext, int[] eventIds)
        {
            // Lines are fetched once for all ids and split per event in memory, instead of one
            // query per event.
            var lines = executionContext.Connection.Table<BusinessEventLineEntity>().Where(l => eventIds.Contains(l.BusinessEventId)).ToList();
            return executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => eventIds.Contains(e.RecordId))
                .ToDictionary(e => e.RecordId, e =>
                {
                    // The entities are changed in place, and an event with no lines gets an empty
                    // list.
                    e.BusinessEventLines = lines.Where(l => l.BusinessEventId == e.RecordId).ToList();
                    return e;
                });
        }

        /// <summary>The Type of each saved business event of the given ids.</summary>
        public IDictionary<int, int> GetBusinessEventPropertyByEventIds(IExecutionContext executionContext, int[] eventIds)
        {
            return executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => eventIds.Contains(e.RecordId))
                .ToDictionary(e => e.RecordId, e => (int)e.Type);
        }

        public IList<BFCreationRuleProjection> GetEventBFCreationRuleByIds(IExecutionContext executionContext, int[] eventIds)
        {
            return executionContext.Connection.Table<BFCreationRuleEntity>()
                .Where(r => eventIds.Contains(r.BusinessEventId))
                .Select(r => new BFCreationRuleProjection { BusinessEventId = r.BusinessEventId, RuleId = r.RuleId })
                .ToList();
        }

        /// <summary>The saved business events of the type dated on the date, with their lines.</summary>
        public IDictionary<int, BusinessEventEntity> GetBusinessEventsByTypeAndDate(IExecutionContext executionContext, byte type, System.DateTime date)
        {
            var ids = executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == type && e.DateOccurred == date)
                .Select(e => e.RecordId)
                .ToArray();
            return this.GetBusinessEventByEventIds(executionContext, ids);
        }
    }
}
