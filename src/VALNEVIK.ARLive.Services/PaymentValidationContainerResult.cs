/*
 * Serializable result of payment validation, carrying an identification status, reasons, an error
 * message and validation results.
 */
using System;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.ARLive.Services
{
    [Serializable]
    public class PaymentValidationContainerResult : IPaymentValidationContainerResult
    {
        /// <summary>
        /// Starts Reasons and ValidationResults as empty collections so callers can enumerate them
        /// without null checks; Status and ErrorMessage keep their defaults.
        /// </summary>
        public PaymentValidationContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
            Reasons = new List<IPaymentIdentificationReason>();
        }
        public PaymentIdentificationStatus Status { get; set; }
        public IList<IPaymentIdentificationReason> Reasons { get; set; }
        public string ErrorMessage { get; set; }
        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
