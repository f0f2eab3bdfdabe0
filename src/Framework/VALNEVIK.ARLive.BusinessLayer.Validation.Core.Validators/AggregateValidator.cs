using System.Collections.Generic;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators
{
    public abstract class AggregateValidator<T>
    {
        /// <summary>Checks the aggregate against the values in the context; an empty result means it is valid.</summary>
        public abstract IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, T aggregate);

        protected static IValidationResult Result(ValidationCodes code, Severity severity, object businessObject, string propertyName = null)
        {
            var result = ARLiveDynamicType<IValidationResult>.NewInstance();
            result.Code = code;
            result.Severity = severity;
            result.BusinessObject = businessObject;
            result.PropertyName = propertyName;
            return result;
        }
    }
}
