/*
 * Holds validation results whose code is not None and merges further batches in.
 */
namespace VALNEVIK.ARLive.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using API.Container.Services;
    using Huxley.API.Core.Validation;

    public class ValidationContainerResult : IValidationContainerResult
    {
        public ValidationContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public ValidationContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            // ToList snapshots the filtered results; a null argument makes Where throw.
            ValidationResults = validationResults.Where(x => x.Code != ValidationCode.None).ToList();
        }

        public void AddValidationResult(IEnumerable<IValidationResult> validationResults)
        {
            // Union drops results equal under the default comparer, including duplicates already
            // held, so repeated additions are not doubled.
            ValidationResults = ValidationResults.Union(validationResults.Where(x => x.Code != ValidationCode.None)).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
