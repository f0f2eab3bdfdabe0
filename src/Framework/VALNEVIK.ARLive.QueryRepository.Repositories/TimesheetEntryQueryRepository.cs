/*
 * Reads the timesheet entries whose Date falls between the dates of start and end, inclusive at
 * both ends, and returns them as a list of projections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class TimesheetEntryQueryRepository
    {
        public List<ITimesheetEntryProjection> GetPayrollTimesheets(IExecutionContext executionContext, DateTime start, DateTime end, DayOfWeek weekStarts)
        {
            // The bounds are cut to their dates, so a start at 2pm on a day still matches an entry
            // dated that day at midnight.
            return executionContext.Connection.Table<TimesheetEntryEntity>()
                .Where(t => t.Date >= start.Date && t.Date <= end.Date)
                .Cast<ITimesheetEntryProjection>()
                .ToList();
        }
    }
}
