/*
 * Runs a spend-money container, which holds one cash payment event, through overridden
 * ContainerService hooks. The container is checked first, and the new operation tree is seeded
 * with scoped values, most of them lazy repository lookups keyed by the payment's card, jobs,
 * account, currency, date and related event ids. The tree then gets an insert or an update of the
 * payment, and the aggregate is validated. The saved business event is mapped into a
 * SpendMoneyContainerResult. Save-change events are emitted afterwards when an emitter is
 * available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Specialises ContainerService for ISpendMoneyContainer inputs and ISpendMoneyContainerResult
    /// outputs, and adds sequence-number visitors and event emission to the base behaviour.
    /// </summary>
    public class SpendMoneyContainerService :
       ContainerService<ISpendMoneyContainer, ISpendMoneyContainerResult>,
       ISpendMoneyContainerService
    {
        /// <summary>
        /// Calls the base initializer, then stores the payment's reference data as scoped values on
        /// the returned tree. Each Lazy captures executionContext and container, so its repository
        /// query runs only when a consumer reads Value, and unread data is never fetched.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ISpendMoneyContainer container)
        {
            var newBusinessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // A payment without a card yields an empty id array rather than null, so the card
            // lookup still gets a valid argument.
            var cardIds = container.CashPaymentEvent.CardId != null
                ? new[] { container.CashPaymentEvent.CardId.Value }
                : new int[] { };

            newBusinessOperationTree
              .SetScopedValue(
                  ScopedValues.CardProjectionsByIds,
                  new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Projections.ICardProjection>>(
                      () => new CardQueryRepository().GetByIds(executionContext, cardIds)));

            // Lines without a job are skipped, and duplicates are kept: lines with JobIds 5, null
            // and 5 give [5, 5].
            var jobIds = container.CashPaymentEvent.Lines.Where(a => a.JobId != null).Select(a => a.JobId.GetValueOrDefault()).ToArray();

            newBusinessOperationTree
              .SetScopedValue(
                  ScopedValues.JobProjectionsByIds,
                  new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Projections.IJobProjection>>(
                      () => new JobQueryRepository().GetByIdsWithParents(executionContext, jobIds)));

            newBusinessOperationTree
              .SetScopedValue(
                  ScopedValues.AccountingPropertiesProjection,
                  new Lazy<VALNEVIK.Huxley.API.Projections.IAccountingPropertiesProjection>(
                      () => new AccountingPropertiesQueryRepository().GetFirstOrDefault(executionContext)));

            newBusinessOperationTree
                .SetScopedValue(
                    ScopedValues.SequenceNumbersProjections,
                    new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Projections.ISequenceNumberProjection>>(
                        () => new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));

            // The account sequence-number lookup is registered only when the payment has an
            // account. Without one, this scoped key is not set on the tree at all.
            if (container.CashPaymentEvent.AccountId.HasValue)
                newBusinessOperationTree
                    .SetScopedValue(
                        ScopedValues.AccountIdentifierSequenceNumbersProjections,
                        new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Projections.ISequenceNumberProjection>>(
                            () => new SequenceNumberQueryRepository().GetAccountIdentifierSequenceNumbersByAccountIds(executionContext, new[] { container.CashPaymentEvent.AccountId.Value })));

            // Both journal-line lookups are keyed by the payment's DateOccurred, so they pick up
            // events recorded for that same business date.
            newBusinessOperationTree
                .SetScopedValue(
                    ScopedValues.AdjustmentTransactionJournalLinesByDate,
                    new Lazy<IEnumerable<Huxley.Services.API.Events.ISAPIGeneralAccountingEvent>>(() =>
                        new GeneralAccountingEventQueryRepository()
                            .GetAdjustmentEventByBusinessEventDate(executionContext, container.CashPaymentEvent.DateOccurred)));

            newBusinessOperationTree
                .SetScopedValue(
                    ScopedValues.ProfitAndLossTransactionJournalLinesByDate,
                    new Lazy<IEnumerable<Huxley.Services.API.Events.ISAPIGeneralAccountingEvent>>(() =>
                        new GeneralAccountingEventQueryRepository()
                            .GetProfitAndLossJournalTransactionByDate(executionContext, container.CashPaymentEvent.DateOccurred)));

            newBusinessOperationTree
              .SetScopedValue(
                  ScopedValues.AllProfitSplits,
                  new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Entities.ProfitSplit.IProfitSplit>>(
                      () => new ProfitSplitQueryRepository().GetAll(executionContext)));

            // As with the account, the currency lookup is registered only for foreign-currency
            // payments, and it receives a single id.
            if (container.CashPaymentEvent.ForeignCurrencyId.HasValue)
                newBusinessOperationTree
                    .SetScopedValue(
                        ScopedValues.CurrenciesByIds,
                        new Lazy<IEnumerable<VALNEVIK.Huxley.API.Projections.ICurrencyProjection>>(
                            () => new CurrencyQueryRepository().GetCurrencyByIds(executionContext, new[] { container.CashPaymentEvent.ForeignCurrencyId.Value })));

            // Stored as a plain value, not a Lazy, because it comes straight from the container.
            newBusinessOperationTree.SetScopedValue(
                ScopedValues.IsReadyForReconciliation,
                container.IsReadyForReconciliation);

            // Always three entries, and missing reversal ids become 0 through GetValueOrDefault. A
            // new payment with Id 42 and no reversal gives [42, 0, 0]. The later lazy lookups
            // capture this same array.
            var cashPaymentEventIds = new[]
            {
                container.CashPaymentEvent.Id,
                container.CashPaymentEvent.ReversalBusinessEventId.GetValueOrDefault(),
                container.CashPaymentEvent.ReversedCashPaymentEventId.GetValueOrDefault()
            };

            // ToList stores a List built from the array under BusinessEventIds.
            newBusinessOperationTree.SetScopedValue(
                ScopedValues.BusinessEventIds,
                cashPaymentEventIds.ToList());

            newBusinessOperationTree
                .SetScopedValue(
                    ScopedValues.DateBasedBankFeedTransactionsByBusinessEventIds,
                    new Lazy<IEnumerable<VALNEVIK.Huxley.API.Projections.IBankFeedTransactionProjection>>(
                        () => new BankFeedTransactionQueryRepository()
                            .GetBankFeedTransactionsOnlyWithDateByBusinessEventIds(
                                executionContext,
                                cashPaymentEventIds)));

            newBusinessOperationTree
               .SetScopedValue(
                   ScopedValues.BankFeedJournalLines,
                   new Lazy<IEnumerable<Huxley.Services.API.Entities.ISAPIBankFeedJournalLine>>(
                       () => new BankFeedJournalLineQueryRepository()
                           .GetBankFeedJournalLinesByBusinessEventIds(
                               executionContext,
                               cashPaymentEventIds.ToArray())));

            newBusinessOperationTree
                  .SetScopedValue(
                      ScopedValues.BFCreationRuleByEventIds,
                      new Lazy<IList<VALNEVIK.Huxley.API.Projections.BFCreationRuleProjection>>(
                          () => new BusinessEventQueryRepository().GetEventBFCreationRuleByIds(executionContext, cashPaymentEventIds)));

            return newBusinessOperationTree;
        }

        /// <summary>
        /// Takes the base visitor factories and appends factories for the two sequence-number
        /// visitors after them. Each entry is a factory, so callers can create fresh visitor
        /// instances.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<Func<IVisitor<IBusinessOperation>>> visitorList = base.BusinessOperationTreeVisitors();
            visitorList.Add(() => new SequenceNumberVisitor());
            visitorList.Add(() => new AccountIdentifierSequenceVisitor());

            return visitorList;
        }

        /// <summary>
        /// The payment's IsNew flag chooses the operation. New payments are inserted, and existing
        /// ones are updated against the database aggregate root already held by the tree.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ISpendMoneyContainer container)
        {
            var service = new CashPaymentService();

            if (container.CashPaymentEvent.IsNew)
            {
                // The cast throws InvalidCastException if the event does not implement
                // ISAPICashPaymentEvent.
                service.InsertItem(businessOperationTree, (Huxley.Services.API.Events.ISAPICashPaymentEvent)container.CashPaymentEvent);
            }
            else
            {
                service.UpdateItem(businessOperationTree, (Huxley.Services.API.Events.ISAPICashPaymentEvent)container.CashPaymentEvent, businessOperationTree.GetDatabaseAggregateRoot<Huxley.Services.API.Events.ISAPICashPaymentEvent>());
            }

            return businessOperationTree;
        }

        /// <summary>
        /// Invalid input is reported by throwing, never by returning false. A container without an
        /// event raises ArgumentException, and template-edit mode raises NotSupportedException.
        /// </summary>
        protected override bool ValidateContainer(ISpendMoneyContainer container)
        {
            if (container.CashPaymentEvent == null)
            {
                throw new ArgumentException("You must provide an CashPaymentEvent to process", nameof(container));
            }

            if (container.IsInEditTemplateMode)
            {
                throw new NotSupportedException("Templates are not supported in the new stack.");
            }

            return true;
        }

        /// <summary>
        /// Validates the whole cash payment aggregate against the scoped context. The result
        /// constructor then drops every result whose code is Valid.
        /// </summary>
        protected override ISpendMoneyContainerResult ValidateBusinessOperations(IScopedDictionary context, ISpendMoneyContainer container)
        {
            var validator = new CashPaymentEventValidator();
            var results = validator.ValidateAggregate(context, (Huxley.Services.API.Events.ISAPICashPaymentEvent)container.CashPaymentEvent);

            return new SpendMoneyContainerResult(results);
        }

        /// <summary>
        /// Only the duplicate-transactions code counts as user-facing. A result set holding just
        /// other warnings gives false.
        /// </summary>
        protected override bool DisplayWarningsToUser(IEnumerable<IValidationResult> results)
        {
            return results.Any(a => a.Code == ValidationCode.OperationWillCreateDuplicateTransactions);
        }

        /// <summary>
        /// Reads the BusinessEventEntity items from the scoped dictionary under the factory's
        /// entity name. It selects the single non-system cash payment event and copies its
        /// identifiers into a new result, which carries no validation results.
        /// </summary>
        protected override ISpendMoneyContainerResult MapBusinessEntityToResult(ISpendMoneyContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            var businessEventEntityName = new BusinessEventEntityFactory().ForEntityName;
            // Single throws if there is no non-system cash-payment event, or more than one.
            var cashPaymentBusinessEvent = scopedDictionary.GetBusinessEntities<BusinessEventEntity>(businessEventEntityName).Single(x => x.Type == (byte)Huxley.Domain.LLBLGen.Types.BusinessEventAction.CashPayment && !x.IsSystem);

            // LastCreatedEventId is filled from the event's Description, and UpdatedCashPaymentId
            // from its RecordId.
            return new SpendMoneyContainerResult
            {
                UpdatedCashPaymentUid = cashPaymentBusinessEvent.Uid,
                UpdatedCashPaymentId = cashPaymentBusinessEvent.RecordId,
                LastCreatedEventId = cashPaymentBusinessEvent.Description,
                LifecycleUID = cashPaymentBusinessEvent.LifecycleUid,
            };
        }

        /// <summary>
        /// Result returned both from validation and from mapping. It is marked Serializable so it
        /// can be serialized like the rest of the container output.
        /// </summary>
        [Serializable]
        public class SpendMoneyContainerResult : ISpendMoneyContainerResult
        {
            /// <summary>
            /// Starts with an empty sequence so ValidationResults is never null on a default-built
            /// result.
            /// </summary>
            public SpendMoneyContainerResult()
            {
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            /// <summary>
            /// Keeps only results whose code is not Valid and copies them into a list. Valid,
            /// Warning, Valid leaves just the warning.
            /// </summary>
            public SpendMoneyContainerResult(IEnumerable<IValidationResult> validationResults)
            {
                ValidationResults = validationResults.Where(x => x.Code != ValidationCode.Valid).ToList();
            }

            public Guid? UpdatedCashPaymentUid { get; set; }
            public int? UpdatedCashPaymentId { get; set; }
            public string LastCreatedEventId { get; set; }
            public Guid? LifecycleUID { get; set; }
            public IEnumerable<IValidationResult> ValidationResults { get; set; }
        }

        /// <summary>
        /// Shared static logger for this class, used only by the post-processing catch block.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Runs only when the execution context has an event emitter. It applies an
        /// EmitSaveChangeEventVisitor over the whole tree using the transaction-details event type,
        /// and falls back to the default Guid when the licence has no data file Guid.
        /// </summary>
        public override void PostProcessBusinessOperationTree(ISpendMoneyContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Any exception from building or applying the visitor is caught and logged, so a
            // failed emission never reaches the caller.
            try
            {
                if (executionContext.EventEmitter != null)
                {
                    var logEventVisitor =
                        new EmitSaveChangeEventVisitor(
                            new BusinessOperationConverter(),
                            executionContext.Licence.DataFileGuid.GetValueOrDefault(),
                            EventTypeConstants.TransactionDetailsEventType,
                            executionContext.EventEmitter);

                    businessOperationTree.Apply(logEventVisitor);
                }
            }
            catch (Exception e)
            {
                // The logged message names TryEmitBankFeedEvent even though it is raised from this
                // method.
                Logger.ErrorException("The TryEmitBankFeedEvent failed miserably", e);
            }
        }
    }
}
