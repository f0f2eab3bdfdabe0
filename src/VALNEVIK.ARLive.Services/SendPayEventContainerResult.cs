/*
 * Holds the pay run summaries and the non-Valid validation results returned for a pay event
 * container.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.Services
{
    [System.Serializable]
    public class SendPayEventContainerResult : ISendPayEventContainerResult
    {
        public SendPayEventContainerResult()
        {
            PayRunSummary = Enumerable.Empty<IPayRunSummaryProjection>();
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        /// <summary>
        /// Keeps only the results whose code is not Valid, as a list. PayRunSummary is left null
        /// here, unlike in the parameterless constructor, and a null argument makes Where throw.
        /// </summary>
        public SendPayEventContainerResult(IEnumerable<IValidationResult> results)
        {
            ValidationResults = results.Where(x => x.Code != ValidationCodes.Valid).ToList();
        }
        public IEnumerable<IPayRunSummaryProjection> PayRunSummary {get; set;}
        public IEnumerable<IValidationResult> ValidationResults {get; set;}
    }
}
