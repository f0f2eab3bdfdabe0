/*
 * Checks an SMS for a well-formed phone number and a non-blank text, reporting each problem
 * separately.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>An SMS needs a phone number (digits, optionally after a +) and a text.</summary>
    public class NotificationMessageValidator : AggregateValidator<ISmsMessage>
    {
        /// <summary>
        /// One optional leading plus, then 8 to 15 digits. For example, "+61 412 345 678" loses its
        /// spaces to become "+61412345678", which has 11 digits and passes.
        /// </summary>
        private static readonly Regex PhoneNumber = new Regex(@"^\+?[0-9]{8,15}$");

        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISmsMessage aggregate)
        {
            var results = new List<IValidationResult>();
            // A blank or whitespace-only number gets only the required error, never the format
            // error as well.
            if (string.IsNullOrWhiteSpace(aggregate.PhoneNumber))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.PhoneNumber)));
            }
            else if (!PhoneNumber.IsMatch(aggregate.PhoneNumber.Replace(" ", string.Empty)))
            {
                results.Add(Result(ValidationCodes.PhoneNumberIsInvalid, Severity.Error, aggregate, nameof(aggregate.PhoneNumber)));
            }

            if (string.IsNullOrWhiteSpace(aggregate.Text))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.Text)));
            }

            return results;
        }
    }
}
