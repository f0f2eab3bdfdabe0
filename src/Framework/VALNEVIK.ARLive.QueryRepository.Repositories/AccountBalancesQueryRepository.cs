using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountBalancesQueryRepository
    {
        public IDictionary<int, IAccountBalanceProjection> GetAll(IExecutionContext executionContext)
        {
            var lines = executionContext.Connection.Table<BusinessEventLineEntity>()
                .GroupBy(l => l.AccountId)
                .ToDictionary(g => g.Key, g => g.Sum(l => l.IsCredit ? -l.Amount : l.Amount));
            return executionContext.Connection.Table<AccountEntity>().ToDictionary(
                a => a.RecordId,
                a => (IAccountBalanceProjection)new AccountBalance { AccountId = a.RecordId, Balance = lines.TryGetValue(a.RecordId, out var balance) ? balance : 0m });
        }

        private class AccountBalance : IAccountBalanceProjection
        {
            public int AccountId { get; set; }

            public decimal Balance { get; set; }
        }
    }
}
