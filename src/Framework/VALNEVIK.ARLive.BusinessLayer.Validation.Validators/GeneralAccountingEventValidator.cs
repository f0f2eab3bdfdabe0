using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A general journal needs a date in an open financial year and at least two lines on existing detail accounts
    /// (and jobs) with amounts that are not negative, whose debits equal their credits.
    /// </summary>
    public class GeneralAccountingEventValidator : AggregateValidator<IGeneralAccountingEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IGeneralAccountingEvent aggregate)
        {
            var results = new List<IValidationResult>();
            if (aggregate.DateOccurred == default)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.DateOccurred)));
            }
            else
            {
                var settings = context.GetScopedValue<ScopedValues, ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection);
                var startOfPreviousYear = settings.GetStartOfFinancialYear(1);
                if (aggregate.DateOccurred < startOfPreviousYear || aggregate.DateOccurred <= settings.LockPeriodDate)
                {
                    results.Add(Result(ValidationCodes.DateInClosedFinancialYear, Severity.Error, aggregate, nameof(aggregate.DateOccurred)));
                }
            }

            if (aggregate.Lines.Count < 2)
            {
                results.Add(Result(ValidationCodes.GeneralJournalRequiresTwoLines, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            var accounts = context.GetScopedValue<ScopedValues, IDictionary<int, IAccountProjection>>(ScopedValues.AccountProjection);
            var jobs = context.GetScopedValue<ScopedValues, IDictionary<int, IJobProjection>>(ScopedValues.JobByIds, false);
            foreach (var line in aggregate.Lines)
            {
                if (!accounts.TryGetValue(line.AccountId, out var account))
                {
                    results.Add(Result(ValidationCodes.AccountNotFound, Severity.Error, line, nameof(line.AccountId)));
                }
                else if (account.IsHeader)
                {
                    results.Add(Result(ValidationCodes.CannotUseHeaderAccount, Severity.Error, line, nameof(line.AccountId)));
                }

                if (line.Amount < 0)
                {
                    results.Add(Result(ValidationCodes.AmountMustNotBeNegative, Severity.Error, line, nameof(line.Amount)));
                }

                if (line.JobId.HasValue && jobs != null && !jobs.ContainsKey(line.JobId.Value))
                {
                    results.Add(Result(ValidationCodes.JobNotFound, Severity.Error, line, nameof(line.JobId)));
                }
            }

            if (aggregate.Lines.Where(l => l.IsCredit).Sum(l => l.Amount) != aggregate.Lines.Where(l => !l.IsCredit).Sum(l => l.Amount))
            {
                results.Add(Result(ValidationCodes.GeneralJournalOutOfBalance, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            return results;
        }
    }
}
