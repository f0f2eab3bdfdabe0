/*
 * Carries the outcome of sending an email container as a serializable object: validation results,
 * an acceptance flag and a message identifier. When it is built from a result list, entries with
 * code AllOk are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.ARLive.Services
{
    [Serializable]
    public class EmailContainerResult : IEmailContainerResult
    {
        public EmailContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        /// <summary>
        /// AllOk entries are filtered out and the rest are copied with ToList, so the source is
        /// enumerated only once; for example, three results with one AllOk leave two.
        /// </summary>
        public EmailContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            ValidationResults =
                    validationResults.Where(x => x.Code != ValidationCodes.AllOk).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }

        public bool IsAccepted { get; set; }

        public string MessageUid { get; set; }
    }
}
