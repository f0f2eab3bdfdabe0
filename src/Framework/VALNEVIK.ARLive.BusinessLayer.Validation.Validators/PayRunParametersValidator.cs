/*
 * Checks pay run parameters: a set payment date, an ordered pay period, and at least one employee
 * chosen by the pay run service's own selection.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>A pay run needs a payment date, a pay period that does not end before it starts, and employees to pay.</summary>
    public class PayRunParametersValidator : AggregateValidator<IPayRunParameters>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IPayRunParameters aggregate)
        {
            var results = new List<IValidationResult>();
            // A date equal to its type's default value counts as unset.
            if (aggregate.PaymentDate == default)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.PaymentDate)));
            }

            // An unset end date skips this check. An end equal to the start passes, because only a
            // strictly earlier end fails.
            if (aggregate.PayPeriodEnd != default && aggregate.PayPeriodEnd < aggregate.PayPeriodStart)
            {
                results.Add(Result(ValidationCodes.PayPeriodEndBeforeStart, Severity.Error, aggregate, nameof(aggregate.PayPeriodEnd)));
            }

            // The same selection the service uses to pay is checked here, so a run that would pay
            // nobody is refused. The error is reported on EmployeeIds.
            if (PayRunService.GetEmployeesToPay(context, aggregate).Count == 0)
            {
                results.Add(Result(ValidationCodes.PayRunHasNoEmployees, Severity.Error, aggregate, nameof(aggregate.EmployeeIds)));
            }

            return results;
        }
    }
}
