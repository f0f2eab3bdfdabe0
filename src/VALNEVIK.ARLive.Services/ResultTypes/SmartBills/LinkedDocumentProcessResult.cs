/*
 * Holds the outcome of linked document processing as validation results only; they start as an
 * empty sequence so callers can enumerate them without a null check.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

// ReSharper disable once CheckNamespace
namespace VALNEVIK.ARLive.Services.ResultTypes.SmartBills
{
    public class LinkedDocumentProcessResult
    {
        public LinkedDocumentProcessResult()
        {
            ValidationResults = System.Linq.Enumerable.Empty<IValidationResult>();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
