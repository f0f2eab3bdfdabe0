using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A pay super event needs a date in an open financial year, a detail bank account and lines, each paying a
    /// liability that may be paid (an unpaid one, or for a reversal one that the reversed event paid) of an employee.
    /// The liabilities and employee cards are read under the keys of each caller.
    /// </summary>
    public class PaySuperannuationEventValidator : AggregateValidator<IPaySuperannuationEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IPaySuperannuationEvent aggregate)
        {
            var results = new List<IValidationResult>();
            ValidateDate(results, context, aggregate, aggregate.DateOccurred);
            ValidateAccount(results, context, aggregate.AccountId, aggregate);
            if (aggregate.Lines.Count == 0)
            {
                results.Add(Result(ValidationCodes.TransactionRequiresLines, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            var liabilities = context.GetPaySuperSummaries();
            var cards = Find<IDictionary<int, ICardProjection>>(context, ScopedValues.AllCards, ScopedValues.CardLookupDictionaryLazy, ScopedValues.Cards);
            foreach (var line in aggregate.Lines)
            {
                if (!liabilities.TryGetValue(line.EmployeePaymentEventLineId, out var liability))
                {
                    results.Add(Result(ValidationCodes.PaySuperLiabilityNotFound, Severity.Error, line, nameof(line.EmployeePaymentEventLineId)));
                }
                else if (!cards.ContainsKey(liability.EmployeeId))
                {
                    results.Add(Result(ValidationCodes.CardNotFound, Severity.Error, line, nameof(liability.EmployeeId)));
                }
            }

            return results;
        }
    }
}
