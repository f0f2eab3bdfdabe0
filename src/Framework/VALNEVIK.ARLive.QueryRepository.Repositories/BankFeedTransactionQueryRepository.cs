/*
 * Fetches the bank feed transactions linked to any of the given business event ids, cast to their
 * projection interface and loaded into a list.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class BankFeedTransactionQueryRepository
    {
        public IEnumerable<IBankFeedTransactionProjection> GetBankFeedTransactionsOnlyWithDateByBusinessEventIds(IExecutionContext executionContext, int[] businessEventIds)
        {
            // An empty id array yields an empty list.
            return executionContext.Connection.Table<BankFeedTransactionEntity>()
                .Where(t => businessEventIds.Contains(t.BusinessEventId))
                .Cast<IBankFeedTransactionProjection>()
                .ToList();
        }
    }
}
