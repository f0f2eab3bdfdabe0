using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators
{
    public abstract class AggregateValidator<T>
    {
        /// <summary>Checks the aggregate against the values in the context; an empty result means it is valid.</summary>
        public abstract IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, T aggregate);

        protected static IValidationResult Result(ValidationCodes code, Severity severity, object businessObject, string propertyName = null)
        {
            var result = ARLiveDynamicType<IValidationResult>.NewInstance();
            result.Code = code;
            result.Severity = severity;
            result.BusinessObject = businessObject;
            result.PropertyName = propertyName;
            return result;
        }

        /// <summary>The value stored under the first of the keys that the context holds (the container services store the same data under different keys); default when none.</summary>
        protected static TValue Find<TValue>(IScopedDictionary context, params ScopedValues[] keys)
        {
            return context.GetFirstScopedValue<TValue>(keys);
        }

        /// <summary>A date is required and must fall in an open financial year, after the lock date.</summary>
        protected static void ValidateDate(List<IValidationResult> results, IScopedDictionary context, object aggregate, DateTime date)
        {
            if (date == default)
            {
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, "DateOccurred"));
                return;
            }

            // Reference data (ValidationContainerService) gives the accounting properties instead: no lock date.
            var settings = context.GetScopedValue<ScopedValues, ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection, false);
            var firstOpenDay = settings?.GetStartOfFinancialYear(1)
                ?? context.GetScopedValue<ScopedValues, IAccountingPropertiesProjection>(ScopedValues.AccountingProperties).StartOfFinancialYear.AddYears(-1);
            if (date < firstOpenDay || date <= settings?.LockPeriodDate)
            {
                results.Add(Result(ValidationCodes.DateInClosedFinancialYear, Severity.Error, aggregate, "DateOccurred"));
            }
        }

        protected static void ValidateAccount(List<IValidationResult> results, IScopedDictionary context, int accountId, object businessObject)
        {
            var accounts = Find<IDictionary<int, IAccountProjection>>(context, ScopedValues.AccountProjection, ScopedValues.Accounts);
            if (!accounts.TryGetValue(accountId, out var account))
            {
                results.Add(Result(ValidationCodes.AccountNotFound, Severity.Error, businessObject, "AccountId"));
            }
            else if (account.IsHeader)
            {
                results.Add(Result(ValidationCodes.CannotUseHeaderAccount, Severity.Error, businessObject, "AccountId"));
            }
        }

        /// <summary>Each line needs an existing detail account, an amount that is not negative and, when it has a job, an existing job.</summary>
        protected static void ValidateLines(List<IValidationResult> results, IScopedDictionary context, IEnumerable<IBusinessEventLine> lines)
        {
            var jobs = Find<IDictionary<int, IJobProjection>>(context,
                ScopedValues.JobByIds, ScopedValues.CurrentJobsFromReceiveMoneyCashReceipt, ScopedValues.JobProjectionsByIds);
            foreach (var line in lines)
            {
                ValidateAccount(results, context, line.AccountId, line);
                if (line.Amount < 0)
                {
                    results.Add(Result(ValidationCodes.AmountMustNotBeNegative, Severity.Error, line, nameof(line.Amount)));
                }

                if (line.JobId.HasValue && jobs != null && !jobs.ContainsKey(line.JobId.Value))
                {
                    results.Add(Result(ValidationCodes.JobNotFound, Severity.Error, line, nameof(line.JobId)));
                }
            }
        }
    }
}
