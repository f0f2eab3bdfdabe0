using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>The rules of a cash event, and a payment method that exists when the receipt has banking details.</summary>
    public class CashReceiptEventValidator : CashEventValidator<ISAPICashReceiptEvent, CashReceiptEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, ISAPICashReceiptEvent aggregate)
        {
            // The base results come first, and the receipt's own check appends to them.
            var results = base.ValidateAggregate(context, aggregate).ToList();
            var methods = context.GetScopedValue<ScopedValues, IEnumerable<IPaymentMethodProjection>>(ScopedValues.CurrentPaymentMethodsFromBanking, false);
            // A receipt without banking details skips this check; an empty method list reports any
            // method id as not found.
            if (aggregate.PaymentBankingDetails != null && methods.All(m => m.Id != aggregate.PaymentBankingDetails.PaymentMethodId))
            {
                results.Add(Result(ValidationCodes.PaymentMethodNotFound, Severity.Error, aggregate, nameof(aggregate.PaymentBankingDetails)));
            }

            return results;
        }
    }
}
