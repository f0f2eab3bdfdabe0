/*
 * Checks a send-e-mail profile's sender fields and, for an edited profile, that a saved version is
 * already in the context as DatabaseAggregateRoot. Each failure adds its own result, so a blank
 * name and a bad address are both reported.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>A send-e-mail profile needs a sender name and a well-formed sender address; an edited one must still be in the file.</summary>
    public class CompanySendEmailProfileValidator : AggregateValidator<ICompanySendEmailProfile>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ICompanySendEmailProfile aggregate)
        {
            var results = new List<IValidationResult>();
            if (string.IsNullOrWhiteSpace(aggregate.SenderName))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.SenderName)));
            }

            // A blank address is reported as required only; the format check runs just when there
            // is text.
            if (string.IsNullOrWhiteSpace(aggregate.SenderEmailAddress))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.SenderEmailAddress)));
            }
            else if (!EmailMessageValidator.IsValidAddress(aggregate.SenderEmailAddress))
            {
                // EmailMessageValidator decides what counts as a well-formed address.
                results.Add(Result(ValidationCodes.EmailAddressIsInvalid, Severity.Error, aggregate, nameof(aggregate.SenderEmailAddress)));
            }

            // The saved version is only read here, not loaded; when it is absent, the id is
            // reported as not found.
            if (!aggregate.IsNew && context.GetDatabaseAggregateRoot<ICompanySendEmailProfile>() == null)
            {
                results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
            }

            return results;
        }
    }
}
