/*
 * Sums the signed amounts of transaction lines for each profit and loss account over a date range.
 * It first collects the qualifying account ids and event ids into hash sets, then filters the
 * lines against both sets and groups them by account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountRegisterQueryRepository
    {
        /// <summary>The classifications from Income (4) on are the profit and loss accounts.</summary>
        private const int FirstProfitAndLossClassification = 4;

        /// <summary>The net activity of each profit and loss account with transactions dated from one day to another (inclusive), by account id.</summary>
        public IDictionary<int, IAccountRegisterSummaryProjection> GetPnLSummaryByDateRange(IExecutionContext executionContext, DateTime from, DateTime to)
        {
            var connection = executionContext.Connection;
            var accountIds = connection.Table<AccountEntity>().Where(a => a.AccountClassification >= FirstProfitAndLossClassification).Select(a => a.RecordId).ToHashSet();
            // Only the date parts are compared, so the times of day on from and to are ignored and
            // an event at any hour of the last day counts.
            var eventIds = connection.Table<BusinessEventEntity>().Where(e => e.DateOccurred.Date >= from.Date && e.DateOccurred.Date <= to.Date).Select(e => e.RecordId).ToHashSet();
            return connection.Table<BusinessEventLineEntity>()
                .Where(l => eventIds.Contains(l.BusinessEventId) && accountIds.Contains(l.AccountId))
                .GroupBy(l => l.AccountId)
                .ToDictionary(g => g.Key, g => (IAccountRegisterSummaryProjection)new AccountRegisterSummary { AccountId = g.Key, Amount = g.Sum(l => l.IsCredit ? -l.Amount : l.Amount) });
        }

        /// <summary>
        /// Settable holder for one account's net amount, created only by the query above.
        /// </summary>
        private class AccountRegisterSummary : IAccountRegisterSummaryProjection
        {
            public int AccountId { get; set; }

            public decimal Amount { get; set; }
        }
    }
}
