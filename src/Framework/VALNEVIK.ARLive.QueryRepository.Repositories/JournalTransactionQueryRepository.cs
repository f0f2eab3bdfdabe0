/*
 * Rebuilds journal transactions for the given business events. It first groups the stored lines by
 * event. It then creates one dynamic transaction per event, holding one journal line per stored
 * line, and each journal line points back to its transaction through JournalParent.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class JournalTransactionQueryRepository
    {
        public IEnumerable<IJournalTransaction> GetJournalTransactionByBusinessEventId(IExecutionContext executionContext, List<int> businessEventIds)
        {
            // Lines are ordered by line number before grouping, so each group keeps that order. A
            // lookup for an event with no lines returns an empty sequence rather than throwing.
            var lines = executionContext.Connection.Table<BusinessEventLineEntity>()
                .Where(l => businessEventIds.Contains(l.BusinessEventId))
                .OrderBy(l => l.LineNumber)
                .ToLookup(l => l.BusinessEventId);
            var transactions = new List<IJournalTransaction>();
            // Ids with no matching event produce no transaction, and the output follows the
            // table's order, not the order of the id list.
            foreach (var businessEvent in executionContext.Connection.Table<BusinessEventEntity>().Where(e => businessEventIds.Contains(e.RecordId)))
            {
                var transaction = ARLiveDynamicType<IJournalTransaction>.NewInstance();
                transaction.BusinessEventId = businessEvent.RecordId;
                transaction.DateOccurred = businessEvent.DateOccurred;
                foreach (var line in lines[businessEvent.RecordId])
                {
                    var journalLine = ARLiveDynamicType<IJournalLine>.NewInstance();
                    journalLine.AccountId = line.AccountId;
                    journalLine.Description = line.Memo;
                    journalLine.JobId = line.JobId;
                    journalLine.Amount.Value = line.Amount;
                    journalLine.IsCredit = line.IsCredit;
                    journalLine.JournalParent = transaction;
                    transaction.JournalLines.Add(journalLine);
                }

                transactions.Add(transaction);
            }

            return transactions;
        }
    }
}
