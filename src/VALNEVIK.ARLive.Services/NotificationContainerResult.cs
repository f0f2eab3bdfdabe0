/*
 * Holds the outcome of a notification request and keeps only validation results whose code is not
 * NoError.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.ARLive.Services
{
    [System.Serializable]
    public class NotificationContainerResult : INotificationContainerResult
    {
        public NotificationContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public NotificationContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            ValidationResults = validationResults.Where(x => x.Code != Huxley.API.ValidationCodes.NoError).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
        /// <summary>
        /// True when no kept result has Error severity, including when the list is empty; results
        /// of other severities alone still count as sent.
        /// </summary>
        public bool WasSent => ValidationResults.All(r => r.Severity != Severity.Error);
    }
}
