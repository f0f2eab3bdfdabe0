/*
 * Refuses a financial year rollback when the scoped context holds no journals from starting the
 * current year.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// This is a plain class that builds its ValidationResult directly. It sets no property name
    /// because the error concerns the whole container.
    /// </summary>
    public class RollbackFinancialYearValidator
    {
        /// <summary>A year can be rolled back only when the start of the current one left its year-end journals.</summary>
        public IEnumerable<IValidationResult> Validate(IScopedDictionary context, IRollbackFinancialYearContainer container)
        {
            var results = new List<IValidationResult>();
            // An empty sequence means there is nothing to undo, so the container gets one error.
            if (!context.GetScopedValue<ScopedValues, IEnumerable<ISAPIGeneralAccountingEvent>>(ScopedValues.StartNewFinancialYearGeneralAccountingEvents).Any())
            {
                results.Add(new ValidationResult { Code = ValidationCodes.NoFinancialYearToRollback, Severity = Severity.Error, BusinessObject = container });
            }

            return results;
        }
    }
}
