/*
 * Runs a receive-money container, which wraps one cash receipt event, through the container
 * pipeline inherited from the base service. The tree setup registers reference data as scoped
 * values; most of it is wrapped in Lazy, so a repository query runs only when something reads that
 * value. The tree is then filled with insert or update operations for the receipt, and validation
 * goes through the cash receipt aggregate validator. The saved business event is mapped into a
 * result, and a change event is emitted if the execution context has an emitter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Container service for receive-money transactions; it specialises the base pipeline by
    /// overriding its setup, build, validation, mapping and post-processing hooks.
    /// </summary>
    public class ReceiveMoneyContainerService :
        ContainerService<IReceiveMoneyContainer, IReceiveMoneyContainerResult>, IReceiveMoneyContainerService
    {
        /// <summary>
        /// Used here only to log failures from event emission in PostProcessBusinessOperationTree.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            IExecutionContext executionContext, IReceiveMoneyContainer container)
        {
            // The base tree is created first so that every scoped value below is added to the tree
            // the base returns.
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // Retrieve the contacts and ids from the cash receipt event
            var cardIds = container.CashReceiptEvent.CardId.HasValue
                ? new[] { container.CashReceiptEvent.CardId.Value }
                : new int[0];

            // cardIds is built eagerly, outside the lambda; when the receipt has no CardId the
            // deferred query still runs, but with an empty id array.
            businessOperationTree.SetScopedValue(ScopedValues.CurrentCardFromCashReceipt,
                new Lazy<IDictionary<int, ICardProjection>>(() =>
                {
                    var repository = new CardQueryRepository();
                    return repository.GetByIds(executionContext, cardIds);
                }));

            // Retrieve the job ids from the cash receipt lines
            var jobIds = container.CashReceiptEvent.Lines
                .Where(a => a.JobId.HasValue)
                .Select(a => a.JobId.GetValueOrDefault()).ToArray();

            // Lines without a JobId are skipped, and duplicates are kept: two lines both on job 7
            // give [7, 7]. Parent jobs are loaded too.
            businessOperationTree.SetScopedValue(ScopedValues.CurrentJobsFromReceiveMoneyCashReceipt,
                new Lazy<IDictionary<int, IJobProjection>>(() =>
                {
                    var repository = new JobQueryRepository();
                    return repository.GetByIdsWithParents(executionContext, jobIds);
                }));

            // The context of a newly created cash receipt is "Receive Money", thus, the database
            // must only contain "Identifier" type of numbering for any new account record.
            businessOperationTree.SetScopedValue(ScopedValues.CurrentIdentifierSequenceNumbers,
                new Lazy<IDictionary<int, ISequenceNumberProjection>>(() =>
                {
                    // The query gets only the execution context, so it is not narrowed to this
                    // receipt.
                    var repository = new SequenceNumberQueryRepository();
                    return repository.GetIdentifierSequenceNumbers(executionContext);
                }));

            // Get the adjustments so it can be accessed through the validators
            businessOperationTree.SetScopedValue(ScopedValues.CurrentAdjustmentsFromBusinessEventDate,
                new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() =>
                {
                    // Adjustments are looked up by the receipt's DateOccurred, which is read when
                    // the Lazy is evaluated, not when it is registered.
                    var repository = new GeneralAccountingEventQueryRepository();
                    return repository.GetAdjustmentEventByBusinessEventDate(executionContext,
                        container.CashReceiptEvent.DateOccurred);
                }));

            // Get the profit and loss journal transactions by date
            businessOperationTree.SetScopedValue(ScopedValues.CurrentProfitAndLossJournalTransactionsByDate,
                new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() =>
                {
                    // Uses the same DateOccurred lookup as the adjustments, but for profit and
                    // loss journal transactions.
                    var repository = new GeneralAccountingEventQueryRepository();
                    return repository.GetProfitAndLossJournalTransactionByDate(executionContext, container.CashReceiptEvent.DateOccurred);
                }));

            // Profit Split to be used in profit tracking feature
            businessOperationTree.SetScopedValue(ScopedValues.CurrentProfitSplitTypes,
                new Lazy<IDictionary<int, VALNEVIK.Huxley.API.Entities.ProfitSplit.IProfitSplit>>(() =>
                {
                    // Loads every profit split, keyed by int, without filtering.
                    var repository = new ProfitSplitQueryRepository();
                    return repository.GetAll(executionContext);
                }));

            //Getting CurrencyProjection read model
            if (container.CashReceiptEvent.ForeignCurrencyId.HasValue)
            {
                // Registered only for a foreign-currency receipt; when ForeignCurrencyId is null
                // this key is never set on the tree.
                businessOperationTree.SetScopedValue(ScopedValues.CurrenciesFromContainer,
                    new Lazy<IEnumerable<ICurrencyProjection>>(() =>
                    {
                        var repository = new CurrencyQueryRepository();
                        return repository.GetCurrencyByIds(executionContext,
                            new[] {container.CashReceiptEvent.ForeignCurrencyId.Value});
                    }));
            }

            if (container.CashReceiptEvent.PaymentBankingDetails != null)
            {
                // Registered only when banking details exist, so readers of this key must handle
                // its absence.
                businessOperationTree.SetScopedValue(ScopedValues.CurrentPaymentMethodsFromBanking,
                    new Lazy<IEnumerable<IPaymentMethodProjection>>(() =>
                    {
                        var repository = new PaymentMethodQueryRepository();
                        return repository.GetPaymentMethodByIds(executionContext,
                            new[] {container.CashReceiptEvent.PaymentBankingDetails.PaymentMethodId});
                    }));
            }

            // Stored as a plain bool rather than a Lazy, because it comes straight from the
            // container.
            businessOperationTree.SetScopedValue(ScopedValues.CurrentCashReceiptIsReadyForReconciliation,
                container.IsReadyForReconciliation);

            // Holds the receipt id plus its reversal links, with 0 when a link is missing; receipt
            // 42 with no reversals gives [42, 0, 0].
            var cashReceiptEventIds = new[]
                {container.CashReceiptEvent.Id, container.CashReceiptEvent.ReversalBusinessEventId ?? 0, container.CashReceiptEvent.ReversedCashReceiptEventId ?? 0};

            // Stored as a List copy, while the three queries below each use the same array.
            businessOperationTree.SetScopedValue(ScopedValues.BankingTransactionBusinessEventId, cashReceiptEventIds.ToList());
                //retrieve the banking transaction using the banking cash receipt id
            businessOperationTree.SetScopedValue(ScopedValues.CurrentBankingTransactionFromCashReceiptEvent,
                new Lazy<IEnumerable<IBankFeedTransactionProjection>>(() =>
                {
                    var repository = new BankFeedTransactionQueryRepository();
                    // Only bank feed transactions that have a date are returned, matched against
                    // any of the three business event ids.
                    return repository.GetBankFeedTransactionsOnlyWithDateByBusinessEventIds(executionContext,
                        cashReceiptEventIds);
                }));

            // Retrieve the BankFeedJournalLines only to be ready for deletion
            businessOperationTree.SetScopedValue(ScopedValues.CurrentServiceBankFeedJournalLinesFromBusinessEvent,
                new Lazy<IEnumerable<VALNEVIK.Huxley.Services.API.Entities.ISAPIBankFeedJournalLine>>(() =>
                {
                    var repository = new BankFeedJournalLineQueryRepository();
                    // The journal lines are loaded so that they can be deleted.
                    return repository.GetBankFeedJournalLinesByBusinessEventIds(executionContext, cashReceiptEventIds.ToArray());
                }));

            businessOperationTree.SetScopedValue(ScopedValues.CurrentEBankingMatchingRuleBusinessEventMatches,
                new Lazy<IList<BFCreationRuleProjection>> (() =>
                {
                    var repository = new BusinessEventQueryRepository();
                    // Returns the bank-feed creation rules recorded against these business events.
                    return repository.GetEventBFCreationRuleByIds(executionContext, cashReceiptEventIds);
                }));

            return businessOperationTree;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            // The base list is extended in place; entries are factories, so each use can create a
            // fresh visitor.
            var baseVisitors = base.BusinessOperationTreeVisitors();

            // SequenceNumberVisitor is appended after every base visitor.
            baseVisitors.Add(() => new SequenceNumberVisitor());

            return baseVisitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IReceiveMoneyContainer container)
        {
            // Chooses insert or update from the event's IsNew flag.
            var service = new CashReceiptService();

            if (container.CashReceiptEvent.IsNew)
            {
                // The cast throws InvalidCastException if the container's event is not an
                // ISAPICashReceiptEvent.
                service.InsertItem(businessOperationTree, (ISAPICashReceiptEvent)container.CashReceiptEvent);
            }
            else
            {
                // Updates are made against the aggregate root that the tree holds from the
                // database, so that it is compared with the incoming event.
                service.UpdateItem(businessOperationTree, (ISAPICashReceiptEvent)container.CashReceiptEvent,
                    businessOperationTree.GetDatabaseAggregateRoot<ISAPICashReceiptEvent>());
            }

            return businessOperationTree;
        }

        protected override bool ValidateContainer(IReceiveMoneyContainer container)
        {
            // Invalid containers are rejected by throwing, so this method never returns false.
            if (container.CashReceiptEvent == null)
            {
                throw new ArgumentException("You must provide an CashReceiptEvent to process", nameof(container));
            }

            // Edit-template mode is refused outright.
            if (container.IsInEditTemplateMode)
            {
                throw new NotSupportedException("Templates are not supported in the new stack.");
            }

            return true;
        }

        protected override IReceiveMoneyContainerResult MapBusinessEntityToResult(
            IReceiveMoneyContainer container, IScopedDictionary scopedDictionary,
            IExecutionContext executionContext)
        {
            // The factory supplies the entity name used as the key for the business entities held
            // in the scoped dictionary.
            var businessEventEntityName = new BusinessEventEntityFactory().ForEntityName;
            // Single throws unless exactly one non-system cash receipt business event was stored,
            // so a system event of the same type is ignored.
            var cashReceiptEntity = scopedDictionary.GetBusinessEntities<BusinessEventEntity>(businessEventEntityName)
                .Single(x => x.Type == (byte)Huxley.Domain.LLBLGen.Types.BusinessEventAction.CashReceipt && !x.IsSystem);

            // The entity's RecordId becomes the cash receipt id, and its Description is returned
            // as the last created event id.
            return new ReceiveMoneyContainerResult
            {
                UpdatedCashReceiptId = cashReceiptEntity.RecordId,
                LastCreatedEventId = cashReceiptEntity.Description
            };
        }

        public override void PostProcessBusinessOperationTree(
            IReceiveMoneyContainer container,
            IExecutionContext executionContext,
            Tree<IBusinessOperation> businessOperationTree)
        {
            // Every exception is caught and logged, so a failed emission never fails the already
            // processed container.
            try
            {
                // serialize business event and result
                if (executionContext.EventEmitter != null)
                {
                    // The event is tagged with the licence's data file Guid, or the default Guid
                    // when the licence has none, and with the transaction-details event type.
                    var visitor = new EmitSaveChangeEventVisitor(new BusinessOperationConverter(),
                        executionContext.Licence.DataFileGuid.GetValueOrDefault(),
                        EventTypeConstants.TransactionDetailsEventType,
                        executionContext.EventEmitter);

                    // The visitor walks the whole tree and emits the save changes through the
                    // context's emitter.
                    businessOperationTree.Apply(visitor);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("The TryEmitBankFeedEvent failed miserably", ex);
            }
        }

        protected override IReceiveMoneyContainerResult ValidateBusinessOperations(IScopedDictionary context,
                                                                                   IReceiveMoneyContainer container)
        {
            // Validation covers the cash receipt aggregate as a whole, using the scoped values set
            // up for the tree.
            var validator = new CashReceiptEventValidator();

            var validationResult = validator.ValidateAggregate(context, (ISAPICashReceiptEvent)container.CashReceiptEvent);

            // The raw results go through the filtering constructor, so success entries are
            // dropped.
            return new ReceiveMoneyContainerResult(validationResult);
        }

        /// <summary>
        /// Result type shared by the validation and mapping steps; ValidationResults is never null
        /// after either constructor.
        /// </summary>
        private class ReceiveMoneyContainerResult : IReceiveMoneyContainerResult
        {
            /// <summary>
            /// Constructor used for extracting values from the result container
            /// </summary>
            public ReceiveMoneyContainerResult()
            {
                // The mapping path starts with an empty set of validation results, so its result
                // carries no validation errors.
                ValidationResults = Enumerable.Empty<VALNEVIK.Huxley.API.Core.Validation.IValidationResult>();
            }

            /// <summary>
            /// Constructor used for forwarding any validation results
            /// </summary>
            public ReceiveMoneyContainerResult(IEnumerable<VALNEVIK.Huxley.API.Core.Validation.IValidationResult> validationResults)
            {
                // Place everything in a list so it is not evaluated. Also, exclude any validation result with SUCCESS code
                var newResult =
                    validationResults?.Where(a => a.Code != VALNEVIK.Huxley.API.Core.Validation.ValidationResultCode.Success)
                    .ToList();
                // Always set to non-null so we don't have to check for nulls everywhere
                ValidationResults = newResult ?? Enumerable.Empty<VALNEVIK.Huxley.API.Core.Validation.IValidationResult>();
            }

            /// <summary>
            /// Set from the stored business event's RecordId in MapBusinessEntityToResult; stays
            /// null on results built from validation.
            /// </summary>
            public int? UpdatedCashReceiptId { get; set; }

            /// <summary>
            /// Holds the business event's Description, not a numeric id.
            /// </summary>
            public string LastCreatedEventId { get; set; }

            /// <summary>
            /// After construction it holds only non-success results: for example, [Success, Error]
            /// is stored as [Error].
            /// </summary>
            public IEnumerable<VALNEVIK.Huxley.API.Core.Validation.IValidationResult> ValidationResults { get; set; }
        }
    }
}
