/*
 * Carries the outcome of a record journal container run: the record ids it produced and any
 * validation results whose code is not Valid.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    [System.Serializable]
    public class RecordJournalContainerResult : IRecordJournalContainerResult
    {
        public IEnumerable<int> RecordJournalIds { get; set; } = new List<int>();

        public RecordJournalContainerResult(IEnumerable<IValidationResult> validationResults = null)
        {
            // A null input gives an empty sequence; otherwise entries with the Valid code are
            // dropped and the rest are copied into a list.
            ValidationResults = validationResults == null
                ? Enumerable.Empty<IValidationResult>()
                : validationResults.Where(a => a.Code != ValidationCodes.Valid).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }

        public int UpdatedRecordJournalId { get; set; }
    }
}
