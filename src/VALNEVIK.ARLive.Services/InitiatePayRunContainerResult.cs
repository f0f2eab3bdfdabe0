/*
 * Carries the outcome of starting a pay run as a settable property bag: setup status, timesheet
 * summaries, settings, two sets of run parameters, an optional integer and validation results.
 */
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Projections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.ARLive.Services
{
    public class InitiatePayRunContainerResult : IInitiatePayRunContainerResult
    {

        public PayrollSetupStatus PayrollSetupStatus { get; set; }
        public List<IPayrollTimesheetSummaryProjection> PayrollTimesheetSummaries { get; set; }
        public IPayrollSettingsProjection PayrollSettings { get; set; }
        public IPayRunParameters PayRunParameters { get; set; }
        public IPayRunParameters SavedPayRunDocumentParameters { get; set; }
        public int? PayRunActiveInOldStack { get; set; }
        public IEnumerable<IValidationResult> ValidationResults { get; set; }

        public InitiatePayRunContainerResult()
        {
            // Starts as an empty sequence rather than null, so callers can enumerate
            // ValidationResults before any are assigned, while the other reference properties stay
            // null until set.
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }
    }
}
