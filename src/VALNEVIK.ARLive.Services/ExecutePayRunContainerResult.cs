/*
 * Holds the result of executing a pay run, meaning pay run summaries and validation results; the
 * results constructor keeps only entries whose code is not NoValidationError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.Services
{
    [Serializable]
    public class ExecutePayRunContainerResult
        : IExecutePayRunContainerResult
    {
        public ExecutePayRunContainerResult()
        {
            PayRunSummary = Enumerable.Empty<IPayRunSummaryProjection>();
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        /// <summary>
        /// Filters out NoValidationError entries and stores them with ToList, so the filter is not
        /// re-run on each read; PayRunSummary is left null by this constructor.
        /// </summary>
        public ExecutePayRunContainerResult(IEnumerable<IValidationResult> results) => ValidationResults = results.Where(x => x.Code != ValidationResultCode.NoValidationError).ToList();

        public IEnumerable<IPayRunSummaryProjection> PayRunSummary { get; set; }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
