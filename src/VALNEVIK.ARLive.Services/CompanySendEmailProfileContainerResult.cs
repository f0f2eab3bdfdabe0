/*
 * Holds the outcome of a send-email profile container operation: a set of validation results plus
 * either a single profile or a collection of profiles. The parameterless constructor starts with
 * an empty validation sequence, while the other keeps only the meaningful validation entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    [Serializable]
    public class CompanySendEmailProfileContainerResult : ICompanySendEmailProfileContainerResult
    {
        public CompanySendEmailProfileContainerResult()
        {
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public CompanySendEmailProfileContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            // Entries whose Code is ValidationCodes.None are dropped, and ToList evaluates the
            // filter once so later enumerations don't re-run it against the source.
            this.ValidationResults = validationResults
                .Where(x => x.Code != Huxley.API.ValidationCodes.None).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
        public ICompanySendEmailProfile CompanySendEmailProfile { get; set; }
        public IEnumerable<ICompanySendEmailProfile> CompanySendEmailProfiles { get; set; }
    }
}
