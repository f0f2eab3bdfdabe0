/*
 * Computes each account's balance as the sum of its event lines, debits counted positive and
 * credits negative, and adds the bank-side entry implied by cash receipts and payments; every
 * account appears, those without lines at 0.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.Types;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountBalancesQueryRepository
    {
        public IDictionary<int, IAccountBalanceProjection> GetAll(IExecutionContext executionContext)
        {
            // A cash receipt or payment keeps its bank side on the event (its AccountId): each of its lines is set against that account.
            var banks = executionContext.Connection.Table<BusinessEventEntity>()
                .Where(e => e.AccountId.HasValue && (e.Type == (byte)BusinessEventAction.CashReceipt || e.Type == (byte)BusinessEventAction.CashPayment))
                .ToDictionary(e => e.RecordId, e => e.AccountId.Value);
            // Each line of a cash event yields itself plus a mirror line on the bank account with
            // the same amount and the opposite side. For example, a 100 credit line to account 5
            // on a receipt banked to account 1 gives account 5 -100 and account 1 +100.
            var balances = executionContext.Connection.Table<BusinessEventLineEntity>()
                .SelectMany(l => banks.TryGetValue(l.BusinessEventId, out var bank) ? new[] { l, new BusinessEventLineEntity { AccountId = bank, Amount = l.Amount, IsCredit = !l.IsCredit } } : new[] { l })
                .GroupBy(l => l.AccountId)
                .ToDictionary(g => g.Key, g => g.Sum(l => l.IsCredit ? -l.Amount : l.Amount));
            // Building from the account table rather than from balances gives accounts without
            // lines a 0m entry.
            return executionContext.Connection.Table<AccountEntity>().ToDictionary(
                a => a.RecordId,
                a => (IAccountBalanceProjection)new AccountBalance { AccountId = a.RecordId, Balance = balances.TryGetValue(a.RecordId, out var balance) ? balance : 0m });
        }

        private class AccountBalance : IAccountBalanceProjection
        {
            public int AccountId { get; set; }

            public decimal Balance { get; set; }
        }
    }
}
