/*
 * Checks a superannuation fund for a non-blank name and USI. For an edited fund, it also looks up
 * the saved version held in scope. If the saved version is found, the method publishes it under
 * the database aggregate root key for later readers; if it is missing, the method reports that.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A fund needs a name and a unique superannuation identifier. An edited fund must still be
    /// saved: its saved version goes in scope for GetDatabaseAggregateRoot.
    /// </summary>
    public class SuperannuationFundValidator : AggregateValidator<ISAPISuperannuationFund>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISAPISuperannuationFund aggregate)
        {
            var results = new List<IValidationResult>();
            // Whitespace-only names count as missing, as do whitespace-only USIs below.
            if (string.IsNullOrWhiteSpace(aggregate.Name))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.Name)));
            }

            if (string.IsNullOrWhiteSpace(aggregate.Usi))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.Usi)));
            }

            // New funds have no saved version, so the lookup and the publishing are skipped.
            if (!aggregate.IsNew)
            {
                // A null result means no saved fund was in scope under this key.
                var saved = context.GetScopedValue<ScopedValues, ISAPISuperannuationFund>(ScopedValues.SuperannuationFundScopeValue, false);
                if (saved == null)
                {
                    results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
                }
                else
                {
                    // This writes to the shared context as a side effect, so code that reads
                    // DatabaseAggregateRoot sees the saved fund only after this validator has run.
                    context.SetScopedValue(ScopedValues.DatabaseAggregateRoot, saved);
                }
            }

            return results;
        }
    }
}
