/*
 * Shared checks for cash receipts and payments, which the concrete validators extend. The date,
 * bank account, lines, card and currency are checked against lookups in the context. Each problem
 * adds its own result, so several can be reported at once. For an edited event, the saved event of
 * the same type is loaded from the database, mapped to TEvent and stored in the context as
 * DatabaseAggregateRoot. When no saved event is found, the id is reported as not found.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A cash receipt or payment needs a date in an open financial year, an existing detail bank account, at least one
    /// valid line, and an existing card and currency when it names them. An edited one must still be saved: its saved
    /// version (TEvent) goes in scope for GetDatabaseAggregateRoot.
    /// </summary>
    public abstract class CashEventValidator<T, TEvent> : AggregateValidator<T>
        where T : ICashEvent
        where TEvent : BusinessEvent, T, new()
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, T aggregate)
        {
            var results = new List<IValidationResult>();
            ValidateDate(results, context, aggregate, aggregate.DateOccurred);
            if (aggregate.AccountId.HasValue)
            {
                ValidateAccount(results, context, aggregate.AccountId.Value, aggregate);
            }
            else
            {
                // A missing bank account is an error on its own; the remaining checks still run.
                results.Add(Result(ValidationCodes.PropertyIsRequired, Severity.Error, aggregate, nameof(aggregate.AccountId)));
            }

            if (aggregate.Lines.Count == 0)
            {
                results.Add(Result(ValidationCodes.TransactionRequiresLines, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            // An empty line list adds nothing more here, since that case is reported just above.
            ValidateLines(results, context, aggregate.Lines);
            var cards = Find<IDictionary<int, ICardProjection>>(context, ScopedValues.CurrentCardFromCashReceipt, ScopedValues.CardProjectionsByIds);
            // When the card lookup is absent from the context, any card id counts as not found.
            if (aggregate.CardId.HasValue && (cards == null || !cards.ContainsKey(aggregate.CardId.Value)))
            {
                results.Add(Result(ValidationCodes.CardNotFound, Severity.Error, aggregate, nameof(aggregate.CardId)));
            }

            var currencies = Find<IEnumerable<ICurrencyProjection>>(context,
                ScopedValues.CurrenciesFromContainer, ScopedValues.CurrenciesByIds, ScopedValues.CurrencyByIds);
            // The same holds for currencies: an absent list, or one without the id, reports the
            // currency.
            if (aggregate.ForeignCurrencyId.HasValue && (currencies == null || currencies.All(c => c.Id != aggregate.ForeignCurrencyId.Value)))
            {
                results.Add(Result(ValidationCodes.CurrencyNotFound, Severity.Error, aggregate, nameof(aggregate.ForeignCurrencyId)));
            }

            if (!aggregate.IsNew)
            {
                var executionContext = context.GetExecutionContext();
                // Filtering on the type of a fresh TEvent keeps only events of this validator's
                // kind. SingleOrDefault throws if more than one remains.
                var saved = new BusinessEventQueryRepository().GetBusinessEventByEventIds(executionContext, new[] { aggregate.Id }).Values
                    .Where(e => e.Type == new TEvent().Type)
                    .Select(e => BusinessEventMapper.Map<TEvent>(e, line => new BusinessEventLine()))
                    .SingleOrDefault();
                if (saved == null)
                {
                    results.Add(Result(ValidationCodes.CannotFindSelectedId, Severity.Error, aggregate, nameof(aggregate.Id)));
                }
                else
                {
                    context.SetScopedValue(ScopedValues.DatabaseAggregateRoot, (T)saved);
                }
            }

            return results;
        }
    }
}
