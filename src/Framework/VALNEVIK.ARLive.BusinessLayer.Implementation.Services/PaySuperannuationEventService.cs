/*
 * Builds a pay super event from the chosen liabilities and queues its insert, with a child
 * operation that sends the payments to the super portal. It also produces the same event's journal
 * for a recap without queuing anything. Each source line only names an employee payment event line
 * id. Amounts, accounts, employees and categories come from the scope's pay super summaries keyed
 * by that id, so every id must be present.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Pays employees' superannuation liabilities (from the scope's pay super summaries) in one event, sent to the super portal as a batch.</summary>
    public class PaySuperannuationEventService
    {
        /// <summary>Adds the event and, unless it is a reversal, the portal batch of its payments, made with the scope's authentication token.</summary>
        public Tree<IBusinessOperation> InsertItem(Tree<IBusinessOperation> tree, IPaySuperannuationEvent paySuperannuationEvent)
        {
            // The summaries are read once and feed both the event lines and the batch, so the two
            // agree.
            var liabilities = tree.GetPaySuperSummaries();
            var node = tree.AddChild(new InsertBusinessOperation<PaySuperannuationEvent>(GetNewItem(liabilities, paySuperannuationEvent)));
            if (!paySuperannuationEvent.IsReversal)
            {
                var executionContext = tree.GetExecutionContext();
                var batch = new SuperBatchRequest
                {
                    DateOccurred = paySuperannuationEvent.DateOccurred,
                    Lines = paySuperannuationEvent.Lines.Select(l => liabilities[l.EmployeePaymentEventLineId])
                        .Select(l => new SuperBatchLine { CardId = l.EmployeeId, Amount = l.Amount }).ToList()
                };
                // The batch operation is a child of the insert node, not of the tree root. It
                // takes the portal address, application version and data file guid from the
                // execution context, and the authentication token from the scope.
                node.AddChild(new CreateSuperBatchBusinessOperation(batch, executionContext.Configuration.LiveSuperApiUrl, executionContext.ApplicationVersion,
                    tree.GetScopedValue<AuthenticationTokenScopeValues, string>(AuthenticationTokenScopeValues.AuthenticationToken, false),
                    executionContext.Licence.DataFileGuid));
            }

            return tree;
        }

        public IList<IPaySuperSummaryProjection> LoadSuperSummary(Tree<IBusinessOperation> tree)
        {
            return tree.GetPaySuperSummaries().Values.OrderBy(s => s.DateOccurred).ThenBy(s => s.EmployeeId).ToList();
        }

        public IPaySuperEventProjection GetPaySuperEventById(Tree<IBusinessOperation> tree)
        {
            return tree.GetScopedValue<string, IPaySuperEventProjection>("GetSuperEventByIdProjection");
        }

        /// <summary>The journal that the event would record.</summary>
        public VALNEVIK.ARLive.API.Entities.IJournalTransaction RecapJournalTranaction(Tree<IBusinessOperation> tree, IPaySuperannuationEvent paySuperannuationEvent)
        {
            // Builds the event the same way InsertItem does and converts it through
            // EmployeePaymentEventService, so the recap shows the same lines without adding
            // anything to the tree.
            return new EmployeePaymentEventService().GetJournalTransaction(tree, GetNewItem(tree.GetPaySuperSummaries(), paySuperannuationEvent));
        }

        /// <summary>Each liability's payable account debited by its amount, and the total credited to the bank account; a reversal the other way round.</summary>
        private static PaySuperannuationEvent GetNewItem(IDictionary<int, IPaySuperSummaryProjection> liabilities, IPaySuperannuationEvent source)
        {
            // Description holds the source's EventId, and the reversal id is kept only for
            // reversals.
            var result = new PaySuperannuationEvent
            {
                IsNew = true,
                DateOccurred = source.DateOccurred,
                Description = source.EventId,
                Memo = source.Memo,
                AccountId = source.AccountId,
                ReversalBusinessEventId = source.IsReversal ? source.ReversalBusinessEventId : null
            };
            foreach (var line in source.Lines)
            {
                var liability = liabilities[line.EmployeePaymentEventLineId];
                // Each liability's payable account gets the liability's full amount as a debit; a
                // reversal credits it instead.
                result.Lines.Add(new PaySuperannuationLine
                {
                    EmployeePaymentEventLineId = liability.EmployeePaymentEventLineId,
                    AccountId = liability.AccountId,
                    Amount = liability.Amount,
                    IsCredit = source.IsReversal,
                    PayrollCategoryId = liability.PayrollCategoryId,
                    Memo = source.Memo
                });
            }

            // The total is taken before the bank line is added, so it covers only the liabilities:
            // liabilities of 110 and 90 give 200.
            result.CachedAmount = result.Lines.Sum(l => l.Amount);
            // The bank line is on the opposite side, so the event balances: 200 debited to
            // payables and 200 credited to the bank, or the reverse for a reversal.
            result.Lines.Add(new BusinessEventLine { AccountId = source.AccountId, Amount = result.CachedAmount.Value, IsCredit = !source.IsReversal, Memo = source.Memo });
            return result;
        }
    }
}
