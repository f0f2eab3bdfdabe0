using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// The rules of a cash event, and a warning when a saved payment from the same account to the same card on the
    /// same date has the same amount: saving it would duplicate that transaction.
    /// </summary>
    public class CashPaymentEventValidator : CashEventValidator<ISAPICashPaymentEvent, CashPaymentEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISAPICashPaymentEvent aggregate)
        {
            var results = base.ValidateAggregate(context, aggregate).ToList();
            var executionContext = context.GetExecutionContext();
            var amount = aggregate.Lines.Sum(l => l.Amount);
            var saved = new BusinessEventQueryRepository()
                .GetBusinessEventsByTypeAndDate(executionContext, (byte)BusinessEventType.CashPayment, aggregate.DateOccurred);
            if (saved.Values.Any(e => e.RecordId != aggregate.Id && e.AccountId == aggregate.AccountId && e.CardId == aggregate.CardId
                && e.BusinessEventLines.Sum(l => l.Amount) == amount))
            {
                results.Add(Result(ValidationCode.OperationWillCreateDuplicateTransactions, Severity.Warning, aggregate));
            }

            return results;
        }
    }
}
