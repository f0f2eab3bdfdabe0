/*
 * Checks a category's name against the categories already in the context's CategoryProjection. For
 * an edited category, it also looks up the saved version there and stores it as
 * DatabaseAggregateRoot. A blank name is reported as required and skips the duplicate check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A category needs a name that no other category has. An edited one must still be saved: its saved version goes
    /// in scope for GetDatabaseAggregateRoot.
    /// </summary>
    public class CategoryValidator : AggregateValidator<ISAPICategory>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISAPICategory aggregate)
        {
            var results = new List<IValidationResult>();
            var categories = context.GetScopedValue<ScopedValues, IDictionary<int, ICategoryProjection>>(ScopedValues.CategoryProjection);
            if (string.IsNullOrWhiteSpace(aggregate.Name))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.Name)));
            }
            else if (categories.Values.Any(c => (aggregate.IsNew || c.Id != aggregate.Id) && string.Equals(c.Name, aggregate.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                // The new name is trimmed and case is ignored, so " Travel " repeats "travel"; the
                // saved names are not trimmed. An edited category skips its own saved row, while a
                // new one compares with every row.
                results.Add(Result(ValidationCodes.DuplicateCategoryName, Severity.Error, aggregate, nameof(aggregate.Name)));
            }

            if (!aggregate.IsNew)
            {
                // The saved projection found here is what goes in scope; an id not in the
                // dictionary is reported as not found.
                if (categories.TryGetValue(aggregate.Id, out var saved))
                {
                    context.SetScopedValue(ScopedValues.DatabaseAggregateRoot, (ISAPICategory)saved);
                }
                else
                {
                    results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
                }
            }

            return results;
        }
    }
}
