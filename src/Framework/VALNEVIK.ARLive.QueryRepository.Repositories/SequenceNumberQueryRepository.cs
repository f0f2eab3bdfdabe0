/*
 * Reads identifier sequences and the ID numbers that business events already use. Sequences
 * without an account are keyed by business event type, and account sequences are keyed by account
 * id. The two allocation queries collect the non-empty Description of business events, either for
 * one event type or grouped by account, into projection instances made through ARLiveDynamicType.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class SequenceNumberQueryRepository
    {
        public IDictionary<int, ISequenceNumberProjection> GetIdentifierSequenceNumbers(IExecutionContext executionContext)
        {
            // Only sequences whose AccountId is null are read, so account sequences never mix in;
            // ToDictionary throws if two of them share a BusinessEventType.
            return executionContext.Connection.Table<IdentifierSequenceEntity>()
                .Where(s => s.AccountId == null)
                .ToDictionary(s => s.BusinessEventType, s => (ISequenceNumberProjection)s);
        }

        public IDictionary<int, ISequenceNumberProjection> GetAccountIdentifierSequenceNumbersByAccountIds(IExecutionContext executionContext, int[] accountIds)
        {
            // An account with no sequence gets no key, so callers must handle a missing account
            // id; two sequences for one account make ToDictionary throw.
            return executionContext.Connection.Table<IdentifierSequenceEntity>()
                .Where(s => s.AccountId.HasValue && accountIds.Contains(s.AccountId.Value))
                .ToDictionary(s => s.AccountId.Value, s => (ISequenceNumberProjection)s);
        }

        /// <summary>The ID numbers that the saved events numbered by the sequence already have.</summary>
        public IEventSequenceNumberAllocationProjection GetAllocatedSequenceNumbersByIdentifierSequenceEventType(IExecutionContext executionContext, Huxley.API.Enums.IdentifierSequenceEventType eventType)
        {
            // The projection is an interface, so the instance comes from ARLiveDynamicType rather
            // than a constructor.
            var result = Dynamic.ARLiveDynamicType<IEventSequenceNumberAllocationProjection>.NewInstance();
            // The enum is compared as its int value against Type; events with a null or empty
            // Description are skipped, and no match gives an empty list rather than null.
            result.AllocatedNumbers = executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.Type == (int)eventType && !string.IsNullOrEmpty(e.Description))
                .Select(e => e.Description)
                .ToList();
            return result;
        }

        /// <summary>The ID numbers already used by the transactions of each account.</summary>
        public IDictionary<int, IAccountIdentifierSequenceNumberAllocationProjection> GetAllocatedSequenceNumbersByAccountIds(IExecutionContext executionContext, int[] accountIds)
        {
            // An account whose events all lack a Description gets no key at all rather than an
            // empty allocation.
            return executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.AccountId.HasValue && accountIds.Contains(e.AccountId.Value) && !string.IsNullOrEmpty(e.Description))
                .GroupBy(e => e.AccountId.Value)
                .ToDictionary(g => g.Key, g =>
                {
                    var allocation = ARLiveDynamicType<IAccountIdentifierSequenceNumberAllocationProjection>.NewInstance();
                    allocation.AccountId = g.Key;
                    allocation.AllocatedNumbers = g.Select(e => e.Description).ToList();
                    return allocation;
                });
        }
    }
}
