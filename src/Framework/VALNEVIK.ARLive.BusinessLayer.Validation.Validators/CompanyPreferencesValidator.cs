/*
 * Checks company preferences: turning timesheets on requires a week-start day, and edited
 * preferences require a saved version already in the context as DatabaseAggregateRoot.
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
    /// <summary>Timesheets need the day their week starts on; edited preferences must be in the file.</summary>
    public class CompanyPreferencesValidator : AggregateValidator<IIntCompanyPreferences>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IIntCompanyPreferences aggregate)
        {
            var results = new List<IValidationResult>();
            // Without timesheets the week-start day may be empty.
            if (aggregate.UseTimesheets && !aggregate.UseTimesheetsWeekStarts.HasValue)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.UseTimesheetsWeekStarts)));
            }

            // Unlike CategoryValidator, this reads the saved version without loading it, so it
            // must be in the context before this runs.
            if (!aggregate.IsNew && context.GetDatabaseAggregateRoot<IIntCompanyPreferences>() == null)
            {
                results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
            }

            return results;
        }
    }
}
