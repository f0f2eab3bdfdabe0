/*
 * Turns pay event rows into pay event objects that carry the employee payment business event they
 * report. Each public lookup, whether by pay run, by payment event or by the latest pay runs,
 * hands a filter to Get. Get loads the matching rows, fetches their payment events with lines in
 * one call to the business event repository, and maps each row. Historical earnings come straight
 * from the payroll category register instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.API.Repositories;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    /// <summary>The pay events of the company file, each with the employee payment (and its lines) it reports.</summary>
    public class EmployeePayEventQueryRepository : IEmployeePayEventQueryRepository
    {
        public IEnumerable<IEmployeePayEvent> GetPayEventsByPayrunId(IExecutionContext executionContext, Guid payrunId)
        {
            return Get(executionContext, e => e.PayrunId == payrunId);
        }

        public IEmployeePayEvent GetPayEventByEmployeePaymentEventId(IExecutionContext executionContext, int employeePaymentEventId)
        {
            // Null when no pay event reports that payment.
            return Get(executionContext, e => e.BusinessEventId == employeePaymentEventId).FirstOrDefault();
        }

        /// <summary>The amounts of the categories paid to the employees from the first date to the second, both included.</summary>
        public IEnumerable<IHistoricalQualifyingEarningsProjection> GetHistoricalQualifyingEarnings(IExecutionContext executionContext, IEnumerable<int> employeeIds,
            IEnumerable<int> payrollCategoryIds, DateTime fromDate, DateTime toDate)
        {
            return executionContext.Connection.Table<EmployeePayrollCategoryRegisterEntity>()
                .Where(r => employeeIds.Contains(r.EmployeeId) && payrollCategoryIds.Contains(r.PayrollCategoryId) && r.DateOccurred >= fromDate && r.DateOccurred <= toDate)
                .ToList();
        }

        /// <summary>The pay events of the last pay runs, the latest created first.</summary>
        public IEnumerable<IEmployeePayEvent> GetLastPayEvents(IExecutionContext executionContext, int payRunCount)
        {
            // Pay run ids are ordered by pay event creation date, newest first, made distinct and
            // cut to payRunCount. Every pay event of the chosen runs is then returned.
            var payrunIds = executionContext.Connection.Table<EmployeePayEventEntity>()
                .OrderByDescending(e => e.CreationDate).Select(e => e.PayrunId).Distinct().Take(payRunCount).ToList();
            return Get(executionContext, e => payrunIds.Contains(e.PayrunId));
        }

        private static IList<IEmployeePayEvent> Get(IExecutionContext executionContext, Func<EmployeePayEventEntity, bool> filter)
        {
            // The filter is a delegate, so it runs on each row in memory.
            var rows = executionContext.Connection.Table<EmployeePayEventEntity>().Where(filter).ToList();
            var payments = new BusinessEventQueryRepository().GetBusinessEventByEventIds(executionContext, rows.Select(r => r.BusinessEventId).ToArray());
            return rows.Select(row =>
            {
                var payEvent = ARLiveDynamicType<IEmployeePayEvent>.NewInstance();
                payEvent.Id = row.RecordId;
                payEvent.PayrunId = row.PayrunId;
                payEvent.EventType = row.EventType;
                payEvent.CreationDate = row.CreationDate;
                payEvent.IsAdjustment = row.IsAdjustment;
                payEvent.ProcessDate = row.ProcessDate;
                payEvent.ProcessUser = row.ProcessUser;
                payEvent.EmployeePaymentEventId = row.BusinessEventId;
                // The payment is taken from the events loaded above by its id. The lambda given to
                // the mapper builds a line holding only the payroll category id and hours of a
                // source line.
                payEvent.EmployeePaymentEvent = BusinessEventMapper.Map<EmployeePaymentEvent>(payments[row.BusinessEventId],
                    l => new BusinessEventLine { PayrollCategoryId = l.PayrollCategoryId, Hours = l.Hours });
                return payEvent;
            }).ToList();
        }
    }
}
