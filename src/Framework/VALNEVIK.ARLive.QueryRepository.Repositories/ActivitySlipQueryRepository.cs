/*
 * Lists the activity slips dated between the start and end dates, both included, as projections,
 * loading them into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ActivitySlipQueryRepository
    {
        /// <summary>The activity slips of the pay period, dated in the pay period.</summary>
        public IList<IActivitySlipProjection> GetPayrollActivitySlips(IExecutionContext executionContext, DateTime start, DateTime end, DayOfWeek weekStarts)
        {
            // Only the date parts of start and end are used, so a slip at any time on the end day
            // is kept.
            return executionContext.Connection.Table<ActivitySlipEntity>()
                .Where(a => a.Date >= start.Date && a.Date <= end.Date)
                .Cast<IActivitySlipProjection>()
                .ToList();
        }
    }
}
