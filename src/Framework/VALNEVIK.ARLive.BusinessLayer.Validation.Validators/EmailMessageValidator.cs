/*
 * Checks an e-mail message before it is sent. ValidateRecipients reports a null message, a missing
 * or empty To list, or each malformed address in it. ValidateAggregate then adds a
 * required-subject error to those results. ValidateRecipients is internal and static, and the
 * summary reminder validator also calls it.
 */
using System.Collections.Generic;
using System.Net.Mail;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>An e-mail needs at least one recipient, each a well-formed address, and a subject.</summary>
    public class EmailMessageValidator : AggregateValidator<IEmailMessage>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IEmailMessage aggregate)
        {
            var results = ValidateRecipients(aggregate);
            // The null test is needed because ValidateRecipients has already reported a null
            // message, and reading Subject on null would throw.
            if (aggregate != null && string.IsNullOrWhiteSpace(aggregate.Subject))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.Subject)));
            }

            return results;
        }

        internal static List<IValidationResult> ValidateRecipients(IEmailMessage message)
        {
            var results = new List<IValidationResult>();
            if (message == null)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, null, "EmailMessage"));
                return results;
            }

            if (message.To == null || message.To.Count == 0)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, message, nameof(message.To)));
                // Returning early means a missing list gives exactly one error and no address
                // errors.
                return results;
            }

            foreach (var address in message.To)
            {
                if (!IsValidAddress(address))
                {
                    // Each bad address adds its own error, all naming To, so two bad addresses
                    // give two results.
                    results.Add(Result(ValidationCodes.EmailAddressIsInvalid, Severity.Error, message, nameof(message.To)));
                }
            }

            return results;
        }

        internal static bool IsValidAddress(string address)
        {
            return MailAddress.TryCreate(address, out var parsed) && parsed.Address == address;
        }
    }
}
