/*
 * Holds the validation results for an email-invoice request and works out from them whether it was
 * sent. When it is built from a list, only results whose code is not AllOk are kept.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    [System.Serializable]
    public class EmailInvoiceContainerResult : IEmailInvoiceContainerResult
    {
        public EmailInvoiceContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public EmailInvoiceContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            ValidationResults =
                    validationResults.Where(x => x.Code != ValidationCodes.AllOk).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }

        /// <summary>
        /// Computed each time rather than stored: it is true when no remaining result has Error
        /// severity. Warnings alone still count as sent, and an empty list gives true.
        /// </summary>
        public bool WasSent
        {
            get
            {
                return ValidationResults.All(r => r.Severity != Huxley.API.Core.Validation.Severity.Error);
            }
        }
    }
}
