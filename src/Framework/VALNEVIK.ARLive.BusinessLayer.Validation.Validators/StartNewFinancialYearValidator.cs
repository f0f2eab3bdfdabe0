/*
 * Checks that the last month given for a new financial year is a calendar month.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// Like the rollback validator, this is a plain class that builds its results itself.
    /// </summary>
    public class StartNewFinancialYearValidator
    {
        /// <summary>The last month of the financial year must be a month (1-12).</summary>
        public IEnumerable<IValidationResult> Validate(IScopedDictionary context, IStartNewFinancialYearContainer container)
        {
            var results = new List<IValidationResult>();
            // The range 1 to 12 is inclusive; for example, 0 or 13 gives one error on LastMonth.
            if (container.LastMonth < 1 || container.LastMonth > 12)
            {
                results.Add(new ValidationResult { Code = ValidationCodes.InvalidLastMonthOfFinancialYear, Severity = Severity.Error, BusinessObject = container, PropertyName = nameof(container.LastMonth) });
            }

            return results;
        }
    }
}
