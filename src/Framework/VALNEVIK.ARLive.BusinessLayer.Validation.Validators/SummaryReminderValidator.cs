using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>A business (summary) reminder goes by e-mail, so it needs recipients; the reminder service writes its subject and body.</summary>
    public class SummaryReminderValidator : AggregateValidator<INotificationDetails>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, INotificationDetails aggregate)
        {
            return EmailMessageValidator.ValidateRecipients(aggregate.EmailMessage);
        }
    }
}
