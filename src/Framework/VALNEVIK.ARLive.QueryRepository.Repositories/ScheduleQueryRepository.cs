/*
 * Finds the schedules whose template, action type and schedule type all appear in the given
 * arrays, and groups them by TemplateId into lists of schedule projections.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.ARLive.Projections;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ScheduleQueryRepository
    {
        public IDictionary<int, IEnumerable<IScheduleProjection>> GetScheduleDictionary(IExecutionContext executionContext, int[] templateIds, ActionType[] actionTypes, ScheduleType[] scheduleTypes)
        {
            // A template with no matching schedule gets no key, and an empty filter array gives an
            // empty dictionary; each group is copied into a list so callers can enumerate it more
            // than once.
            return executionContext.Connection.Table<ScheduleEntity>()
                .Where(s => templateIds.Contains(s.TemplateId) && actionTypes.Contains(s.ActionType) && scheduleTypes.Contains(s.ScheduleType))
                .GroupBy(s => s.TemplateId)
                .ToDictionary(g => g.Key, g => (IEnumerable<IScheduleProjection>)g.Cast<IScheduleProjection>().ToList());
        }
    }
}
