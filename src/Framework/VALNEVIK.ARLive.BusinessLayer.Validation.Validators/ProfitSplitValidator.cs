/*
 * Checks a profit split. The allocation percentages must total exactly 100, each allocation
 * account must be an existing detail account of the equity classification constant, and an edited
 * split must still exist in the database.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A profit split shares the whole profit (its percentages total 100) among existing detail equity accounts. An
    /// edited one must still be saved.
    /// </summary>
    public class ProfitSplitValidator : AggregateValidator<IProfitSplit>
    {
        /// <summary>
        /// Allocation accounts must have an AccountClassification equal to this value.
        /// </summary>
        private const int EquityClassification = 3;

        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IProfitSplit aggregate)
        {
            var results = new List<IValidationResult>();
            // This is an exact decimal comparison: 33.33 three times totals 99.99 and fails. An
            // empty allocation list totals 0 and also fails.
            if (aggregate.ProfitSplitAllocations.Sum(a => a.Percentage) != 100m)
            {
                results.Add(Result(ValidationCodes.ProfitSplitAllocationsMustTotalOneHundred, Severity.Error, aggregate, nameof(aggregate.ProfitSplitAllocations)));
            }

            var accounts = context.GetScopedValue<ScopedValues, IDictionary<int, IAccountProjection>>(ScopedValues.AccountProjection);
            foreach (var allocation in aggregate.ProfitSplitAllocations)
            {
                // A missing account, a header account and a wrong classification all give the same
                // error, one per bad allocation.
                if (!accounts.TryGetValue(allocation.AccountId, out var account) || account.IsHeader || account.AccountClassification != EquityClassification)
                {
                    results.Add(Result(ValidationCodes.ProfitSplitAccountMustBeEquity, Severity.Error, allocation, nameof(allocation.AccountId)));
                }
            }

            // A new split skips this lookup; only an existing one must have a saved version.
            if (!aggregate.IsNew && context.GetDatabaseAggregateRoot<IProfitSplit>() == null)
            {
                results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
            }

            return results;
        }
    }
}
