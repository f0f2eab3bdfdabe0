/*
 * Fetches the bank feed journal lines that belong to any of the given business event ids and
 * returns them as a list of their service interface.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Entities;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class BankFeedJournalLineQueryRepository
    {
        public IEnumerable<ISAPIBankFeedJournalLine> GetBankFeedJournalLinesByBusinessEventIds(IExecutionContext executionContext, int[] businessEventIds)
        {
            // ToList runs the query once here, so callers can enumerate the result repeatedly
            // without querying again.
            return executionContext.Connection.Table<BankFeedJournalLineEntity>()
                .Where(l => businessEventIds.Contains(l.BusinessEventId))
                .Cast<ISAPIBankFeedJournalLine>()
                .ToList();
        }
    }
}
