using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A pay super event needs a date in an open financial year, a detail bank account and lines, each paying a
    /// liability that may be paid (an unpaid one, or for a reversal one that the reversed event paid) of an employee.
    /// The liabilities and employee cards are read under the keys of each caller.
    /// </summary>
    public class PaySuperannuationEventValidator : RuleValidator<IPaySuperannuationEvent>
    {
        protected override IEnumerable<BusinessRule<IPaySuperannuationEvent>> Rules
        {
            get
            {
                return new[]
                {
                    Rule(ValidationCodes.PropertyIsRequired, nameof(IPaySuperannuationEvent.DateOccurred), "The event has a date"),
                    Rule(ValidationCodes.DateInClosedFinancialYear, nameof(IPaySuperannuationEvent.DateOccurred), "The date is in an open financial year, after the lock date"),
                    Rule(ValidationCodes.AccountNotFound, nameof(IPaySuperannuationEvent.AccountId), "The bank account exists"),
                    Rule(ValidationCodes.CannotUseHeaderAccount, nameof(IPaySuperannuationEvent.AccountId), "The bank account is a detail account"),
                    new BusinessRule<IPaySuperannuationEvent>(ValidationCodes.TransactionRequiresLines, Severity.Error, nameof(IPaySuperannuationEvent.Lines),
                        "The event pays at least one liability", (context, paySuper) => paySuper.Lines.Count == 0)
                };
            }
        }

        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IPaySuperannuationEvent aggregate)
        {
            var results = this.Validate(context, aggregate).ToList();
            var liabilities = context.GetPaySuperSummaries();
            var cards = Find<IDictionary<int, ICardProjection>>(context, ScopedValues.AllCards, ScopedValues.CardLookupDictionaryLazy, ScopedValues.Cards);
            foreach (var line in aggregate.Lines)
            {
                if (!liabilities.TryGetValue(line.EmployeePaymentEventLineId, out var liability))
                {
                    results.Add(Result(ValidationCodes.PaySuperLiabilityNotFound, Severity.Error, line, nameof(line.EmployeePaymentEventLineId)));
                }
                else if (!cards.ContainsKey(liability.EmployeeId))
                {
                    results.Add(Result(ValidationCodes.CardNotFound, Severity.Error, line, nameof(liability.EmployeeId)));
                }
            }

            return results;
        }

        /// <summary>A rule on the date or the account, broken when the shared date and account checks give its code.</summary>
        private static BusinessRule<IPaySuperannuationEvent> Rule(ValidationCodes code, string propertyName, string description)
        {
            return new BusinessRule<IPaySuperannuationEvent>(code, Severity.Error, propertyName, description, (context, paySuper) =>
            {
                var results = new List<IValidationResult>();
                ValidateDate(results, context, paySuper, paySuper.DateOccurred);
                ValidateAccount(results, context, paySuper.AccountId, paySuper);
                return results.Any(r => r.Code == code);
            });
        }
    }
}
