/*
 * Reads accounts from the connection's account table, either all of them or only those with the
 * given record ids, each keyed by its record id and exposed through its projection interface. It
 * also gathers the set of account ids that other tables refer to.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountQueryRepository
    {
        public IDictionary<int, IAccountProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<AccountEntity>().ToDictionary(e => e.RecordId, e => (IAccountProjection)e);
        }

        public IDictionary<int, IAccountProjection> GetByIds(IExecutionContext executionContext, int[] ids)
        {
            // An id with no matching account row is simply absent from the result.
            return executionContext.Connection.Table<AccountEntity>().Where(e => ids.Contains(e.RecordId)).ToDictionary(e => e.RecordId, e => (IAccountProjection)e);
        }

        /// <summary>The accounts that transactions, linked (default) account settings or profit splits use.</summary>
        public ISet<int> GetIdsInUse(IExecutionContext executionContext)
        {
            var connection = executionContext.Connection;
            // Each source is widened to int? so the four sequences can be concatenated, null ids
            // from events or default settings without an account are dropped, and the hash set
            // keeps an id used in several places only once.
            return connection.Table<BusinessEventLineEntity>().Select(l => (int?)l.AccountId)
                .Concat(connection.Table<BusinessEventEntity>().Select(e => e.AccountId))
                .Concat(connection.Table<DefaultAccountSettingEntity>().Select(s => s.AccountId))
                .Concat(connection.Table<ProfitSplitAllocationEntity>().Select(a => (int?)a.AccountId))
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .ToHashSet();
        }
    }
}
