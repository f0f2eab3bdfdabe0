/*
 * Collects validation results for a pay run, dropping NoValidationError entries both at
 * construction and whenever more results are added.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    public class PayRunValidationContainerResult
        : IPayRunValidationContainerResult
    {
        public PayRunValidationContainerResult() => ValidationResults = Enumerable.Empty<IValidationResult>();

        public PayRunValidationContainerResult(IEnumerable<IValidationResult> validationResults)
            => ValidationResults = validationResults.Where(x => x.Code != ValidationResultCode.NoValidationError).ToList();

        /// <summary>
        /// Union uses the results' default equality, so a result already held is not added twice,
        /// and ToList stores the merged set as a fixed list.
        /// </summary>
        public void AddValidationResult(IEnumerable<IValidationResult> validationResults) =>
            ValidationResults = ValidationResults.Union(validationResults.Where(x => x.Code != ValidationResultCode.NoValidationError)).ToList();

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
