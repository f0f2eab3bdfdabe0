/*
 * Validates an employee payment event with the general journal checks and then requires a bank
 * account ID.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>An employee payment is a journal (checked as a general journal is) paid from a bank account.</summary>
    public class EmployeePaymentEventValidator : AggregateValidator<ISAPIEmployeePaymentEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISAPIEmployeePaymentEvent aggregate)
        {
            // The general journal results are copied into a new list so the account error can be
            // appended after them.
            var results = new List<IValidationResult>(new GeneralAccountingEventValidator().ValidateAggregate(context, aggregate));
            // Only presence is checked here; whether the account exists is not.
            if (!aggregate.AccountId.HasValue)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.AccountId)));
            }

            return results;
        }
    }
}
