/*
 * Decides whether a journal may be deleted. It refuses a non-general event type and applies the
 * shared date check.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>Only a general journal can be deleted as one, and only while its date is in an open financial year, after the lock date.</summary>
    public class GeneralAccountingEventDeleteValidator : AggregateValidator<IGeneralAccountingEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IGeneralAccountingEvent aggregate)
        {
            var results = new List<IValidationResult>();
            var types = context.GetScopedValue<ScopedValues, IDictionary<int, int>>(ScopedValues.BusinessEventPropertiesByIds);
            // An ID absent from the type dictionary passes; only a known type other than General
            // is refused.
            if (types.TryGetValue(aggregate.Id, out var type) && type != (int)BusinessEventType.General)
            {
                results.Add(Result(ValidationCodes.CannotDeleteNonGeneralJournal, Severity.Error, aggregate, nameof(aggregate.Id)));
            }

            // The date check runs even after a type error, so both errors can be reported
            // together.
            ValidateDate(results, context, aggregate, aggregate.DateOccurred);
            return results;
        }
    }
}
