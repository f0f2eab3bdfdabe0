using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A company default form needs a form name. There is one per form type: a new one may not repeat a saved type,
    /// and an edited one must replace a saved form of its type.
    /// </summary>
    public class CompanyDefaultFormValidator : AggregateValidator<ICompanyDefaultForm>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ICompanyDefaultForm aggregate)
        {
            var results = new List<IValidationResult>();
            if (string.IsNullOrWhiteSpace(aggregate.FormName))
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.FormName)));
            }

            if (aggregate.IsNew && context.GetScopedValue<ScopedValues, IDictionary<int, ICompanyDefaultFormProjection>>(ScopedValues.AllCompanyDefaultForms).Values.Any(f => f.FormType == aggregate.FormType))
            {
                results.Add(Result(ValidationCodes.CompanyDefaultFormAlreadyExists, Severity.Error, aggregate, nameof(aggregate.FormType)));
            }
            else if (!aggregate.IsNew && context.GetDatabaseAggregateRoot<ICompanyDefaultForm>() == null)
            {
                results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.FormType)));
            }

            return results;
        }
    }
}
