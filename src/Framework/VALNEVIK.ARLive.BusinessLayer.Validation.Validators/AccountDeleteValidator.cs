/*
 * Checks whether an account may be deleted, using a set and dictionaries that are read from the
 * context. The account is reported as in use when its id is in the in-use set. For a header
 * account, it also looks for other accounts whose number starts with the header's number minus
 * trailing zeros and whose balance is not zero.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// An account that transactions, linked account settings or profit splits use cannot be deleted. Nor can a header
    /// account while the accounts numbered under it hold register values, unless the container ignores that rule.
    /// </summary>
    public class AccountDeleteValidator : AggregateValidator<IAccount>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IAccount aggregate)
        {
            var results = new List<IValidationResult>();
            if (context.GetScopedValue<ScopedValues, ISet<int>>(ScopedValues.AccountIdsInUse).Contains(aggregate.Id))
            {
                results.Add(Result(ValidationCodes.AccountInUse, Severity.Error, aggregate));
            }

            // The ignore flag counts as false when the context lacks it.
            if (aggregate.IsHeader && !context.GetScopedValue<ScopedValues, bool>(ScopedValues.IgnoreHeaderAccountDeleteRegisterValuesRule, false))
            {
                // Example: header 1000 gives prefix 1, so 1100 and 1210 count as under it.
                // Accounts with no balance entry are not counted.
                var numberPrefix = aggregate.AccountNumber.TrimEnd('0');
                var balances = context.GetScopedValue<ScopedValues, IDictionary<int, IAccountBalanceProjection>>(ScopedValues.AccountBalanceProjection);
                if (context.GetScopedValue<ScopedValues, IDictionary<int, IAccountProjection>>(ScopedValues.AccountProjection).Values
                    .Any(a => a.Id != aggregate.Id && a.AccountNumber.StartsWith(numberPrefix) && balances.TryGetValue(a.Id, out var balance) && balance.Balance != 0))
                {
                    results.Add(Result(ValidationCodes.HeaderAccountHasRegisterValues, Severity.Error, aggregate));
                }
            }

            return results;
        }
    }
}
