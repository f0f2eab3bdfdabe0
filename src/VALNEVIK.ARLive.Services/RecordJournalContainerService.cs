/*
 * Runs a record journal container of general accounting events through the container service
 * pipeline. It seeds the operation tree with lookups, builds insert or update operations,
 * validates each event, and maps the saved entities back to record ids. ValidateContainer accepts
 * only event lists that are all new or all existing, so BuildBusinessOperationTree can choose one
 * path for the whole batch. InitializeNewBusinessOperationTree shares its lookups through the
 * tree's scoped values, and most are wrapped in Lazy. PostProcessBusinessOperationTree emits
 * change events only when an emitter is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using APIType = VALNEVIK.Huxley.API.ARLive.Projections;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using ActionType = VALNEVIK.Huxley.API.Enums.ActionType;
using Action = System.Action;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using BankFeedJournalLine = VALNEVIK.Huxley.Services.API.Entities.ISAPIBankFeedJournalLine;
using JobProjection = VALNEVIK.Huxley.API.Projections.IJobProjection;
using GeneralAccountingEvent = VALNEVIK.Huxley.Services.API.Events.ISAPIGeneralAccountingEvent;


namespace VALNEVIK.ARLive.Services
{
    public class RecordJournalContainerService :
        ContainerService<IRecordJournalContainer, IRecordJournalContainerResult>,
        IRecordJournalContainerService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IRecordJournalContainer container)
        {
            // Scoped values are added to the tree that the base method builds, and that same tree
            // is returned.
            var wrappingTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // Scoped Values Population
            wrappingTree.SetScopedValue(ScopedValues.JobByIds, new Lazy<IDictionary<int, JobProjection>>(() => new JobQueryRepository().GetAllJobs(executionContext)));
            // Each Lazy wrapper defers its repository call until something first reads the value,
            // so a lookup that is never read never runs its query.
            wrappingTree.SetScopedValue(ScopedValues.SequenceNumberDictionary, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() => new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));
            // This is the earliest DateOccurred in the batch, and it becomes the lower bound for
            // the bulk revaluation and profit and loss queries below.
            var minDateBusinessEventDate = container.GeneralAccountingEventList.Select(a => a.DateOccurred).ToList().Min();
            // Cast throws if an event is not a BusinessEvent. Unset FirstLoadedDateOccurred values
            // (DateTime.MinValue) are filtered out, and DefaultIfEmpty turns an empty result back
            // into DateTime.MinValue, which then means none.
            var firstLoadedMinDate = container.GeneralAccountingEventList.Cast<BusinessEvent>().Select(a => a.FirstLoadedDateOccurred).Where(d => d != DateTime.MinValue).DefaultIfEmpty().Min();
            // The earlier of the two minimums wins, but only when a real first-loaded date exists.
            // For example, a DateOccurred minimum on day 10 and a first-loaded minimum on day 4
            // give day 4, while a first-loaded MinValue keeps day 10.
            minDateBusinessEventDate = (firstLoadedMinDate != DateTime.MinValue && firstLoadedMinDate.CompareTo(minDateBusinessEventDate) < 0)
                ? firstLoadedMinDate
                : minDateBusinessEventDate;
            // These lambdas capture minDateBusinessEventDate after its final assignment, so both
            // queries see the adjusted date.
            wrappingTree.SetScopedValue(ScopedValues.BulkRevaluationEvents, new Lazy<IEnumerable<GeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetBulkAdjustmentEventByBusinessEventDate(executionContext, minDateBusinessEventDate)));
            wrappingTree.SetScopedValue(ScopedValues.BulkPandLJournalTransaction, new Lazy<IEnumerable<GeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetBulkProfitAndLossJournalTransactionByDate(executionContext, minDateBusinessEventDate)));
            // Only events that have a foreign currency contribute, and their ids are passed as
            // collected, duplicates included.
            int[] foreignCurrencyIds = container.GeneralAccountingEventList.Where((IGeneralAccountingEvent a) => a.ForeignCurrencyId.HasValue).Select((IGeneralAccountingEvent a) => a.ForeignCurrencyId.Value).ToArray();
            wrappingTree.SetScopedValue(ScopedValues.CurrencyByIds, new Lazy<IEnumerable<ICurrencyProjection>>(() => new CurrencyQueryRepository().GetCurrencyByIds(executionContext, foreignCurrencyIds)));
            wrappingTree.SetScopedValue(ScopedValues.ProfitSplitByIds, new Lazy<IDictionary<int, IProfitSplit>>(() => new ProfitSplitQueryRepository().GetAll(executionContext)));
            var businessEventSourceTemplateIds = container.GeneralAccountingEventList.Where(a => a.SourceTemplateId.HasValue).Select(a => a.SourceTemplateId.Value).ToArray();
            // The schedule query below receives these action and schedule types together with the
            // events' source template ids.
            ActionType[] actionTypes = new ActionType[] {ActionType.Withdrawal, ActionType.Deposit};
            ScheduleType[] scheduleTypes = new ScheduleType[] { ScheduleType.HuxleyAdjustment, ScheduleType.HuxleyMonthEnd };

            wrappingTree.SetScopedValue(ScopedValues.BusinessEventScheduleByEventTemplateIds, new Lazy<IDictionary<int, IEnumerable<APIType.IScheduleProjection>>>(() => new ScheduleQueryRepository().GetScheduleDictionary(executionContext, businessEventSourceTemplateIds, actionTypes, scheduleTypes)));
            // These are the ids of the events themselves followed by the ids they reverse. For
            // example, events 5 and 6, where 6 reverses 2, give 5, 6, 2. The Concat part is
            // deferred, so each enumeration rereads the container list.
            IEnumerable<int> generalJournalBusinessEventIds = container.GeneralAccountingEventList.Select(a => a.Id).ToList() // BusinessEvents
                                   .Concat(container.GeneralAccountingEventList.Where(a => a.ReversalBusinessEventId.HasValue).Select(a => a.ReversalBusinessEventId.Value)); // Reversed BusinessEvents
            // The scoped value stores a materialized list, while the lazy loaders below call
            // ToArray on the deferred sequence only when they run.
            wrappingTree.SetScopedValue(ScopedValues.GeneralJournalBusinessEventIds, generalJournalBusinessEventIds.ToList());
            // This lookup uses only the batch's own event ids, without the reversed ids.
            wrappingTree.SetScopedValue(ScopedValues.BusinessEventByIdsForValidation, new Lazy<IDictionary<int, GeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetGeneralAccountingEventByEventIds(executionContext, container.GeneralAccountingEventList.Select(a => a.Id).ToArray())));
            wrappingTree.SetScopedValue(ScopedValues.BusinessEventPropertiesByIds, new Lazy<IDictionary<int, int>>(() => new BusinessEventQueryRepository().GetBusinessEventPropertyByEventIds(executionContext, container.GeneralAccountingEventList.Select(a => a.Id).ToArray())));
            // Bank feed lines, bank feed transactions and creation rules are looked up by the
            // wider id set, which includes reversed events.
            wrappingTree.SetScopedValue(ScopedValues.BankFeedJournalLinesByIds, new Lazy<IEnumerable<BankFeedJournalLine>>(() => new BankFeedJournalLineQueryRepository().GetBankFeedJournalLinesByBusinessEventIds(executionContext, generalJournalBusinessEventIds.ToArray())));
            wrappingTree.SetScopedValue(ScopedValues.BankFeedTransactionsByIds, new Lazy<IEnumerable<IBankFeedTransactionProjection>>(() => new BankFeedTransactionQueryRepository().GetBankFeedTransactionsOnlyWithDateByBusinessEventIds(executionContext, generalJournalBusinessEventIds.ToArray())));
            wrappingTree.SetScopedValue(ScopedValues.BFCreationRuleProjectionList, new Lazy<IList<BFCreationRuleProjection>>(() => new BusinessEventQueryRepository().GetEventBFCreationRuleByIds(executionContext, generalJournalBusinessEventIds.ToArray())));

            return wrappingTree;
        }

        /// <summary>
        /// Returns factories rather than instances, so each call can create fresh visitors. The
        /// financial-year visitor is listed before the sequence-number visitor.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            return new List<Func<IVisitor<IBusinessOperation>>>
            {
                () => new BulkPreviousFinancialYearVisitor(), // Bulk Previous Financial Year
                () => new SequenceNumberVisitor() // Sequence Number
            };
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IRecordJournalContainer container)
        {
            var businessEventService = new GeneralAccountingService();
            // Each element is cast to the services event interface. An element that does not
            // implement it throws InvalidCastException here, before any operation is added.
            var generalAccountingEvents = container.GeneralAccountingEventList.Select(a => (GeneralAccountingEvent)a).ToList();

            // Check if New instance resides in the Container 
            if (container.GeneralAccountingEventList.Any(a => a.IsNew))
            {
                // Inserting BusinessEvent into the database
                businessEventService.InsertItems(businessOperationTree, generalAccountingEvents);
            }
            else if (container.GeneralAccountingEventList.Any(a => !a.IsNew))
            {
                // Existing events are read from the tree by id. Every incoming event must appear
                // there before any update operations are added.
                var businessEventById = businessOperationTree.GetBusinessEventByIds<GeneralAccountingEvent>();
                //Validated the incoming Event exist at database or no
                //short term solution to delve into the problem that old event got deleted, emitted with updated object and overwrite the database record
                ValidateGeneralAccountingEventExistAtDB(generalAccountingEvents, businessEventById);
                // Update new GA line Into Database
                businessEventService.UpdateItems(businessOperationTree, generalAccountingEvents, businessEventById);
            }
            // An empty event list matches neither branch, so the tree comes back with no
            // operations added.
            return businessOperationTree;
        }

        /// <summary>
        /// Emits save-change events of the transaction details type for the processed operations.
        /// Nothing is emitted when the execution context has no EventEmitter.
        /// </summary>
        public override void PostProcessBusinessOperationTree(IRecordJournalContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            try
            {
                if (executionContext.EventEmitter != null)
                {
                    var converter = new BusinessOperationConverter();
                    // A missing DataFileGuid falls back to the Guid default instead of throwing.
                    var emitSaveChangeEventVisitor = new EmitSaveChangeEventVisitor(converter, executionContext.Licence.DataFileGuid.GetValueOrDefault(), EventTypeConstants.TransactionDetailsEventType, executionContext.EventEmitter);
                    businessOperationTree.Apply(emitSaveChangeEventVisitor);
                }
            }
            catch (Exception e)
            {
                // Any failure while building or applying the visitor is logged and swallowed, so
                // emitting never fails the container call.
                Logger.ErrorException("The TryEmitBankFeedEvent failed miserably", e);
            }
        }

        /// <summary>
        /// Collects one error for each incoming event whose id is missing from the dictionary and
        /// throws them together, so callers see every missing event at once. For example, ids 5 and
        /// 7 checked against a dictionary holding only 5 throw one error, for 7. Duplicate ids give
        /// duplicate errors.
        /// </summary>
        private void ValidateGeneralAccountingEventExistAtDB(
            List<GeneralAccountingEvent> updateGeneralAccountingList,
            IDictionary<int, GeneralAccountingEvent> generalAccountingEvents)
        {
            List<IValidationResult> validationResults = new List<IValidationResult>();
            for (var i = 0; i < updateGeneralAccountingList.Count; i++)
            {
                if (!generalAccountingEvents.ContainsKey(updateGeneralAccountingList[i].Id))
                {
                    IValidationResult errorLog = ARLiveDynamicType<IValidationResult>.NewInstance();
                    errorLog.BusinessObject = updateGeneralAccountingList[i];
                    errorLog.Code = ValidationCodes.GeneralAccountingEventNotExistAtDBAnymore;
                    errorLog.Severity = Severity.Error;
                    validationResults.Add(errorLog);
                }
            }

            // Nothing is thrown when every id is found.
            if (validationResults.Any())
                throw new HuxleyValidationException(validationResults);
        }

        /// <summary>
        /// Never returns false: a null list, or a mix of new and existing events, throws
        /// ArgumentException. An empty list passes, since All is true on an empty sequence.
        /// </summary>
        protected override bool ValidateContainer(IRecordJournalContainer container)
        {
            if (container.GeneralAccountingEventList == null)
                throw new ArgumentException("You must provide an GeneralAccountingEvent to process", nameof(container));
            else if (container.GeneralAccountingEventList.All(a => a.IsNew) || container.GeneralAccountingEventList.All(a => !a.IsNew))
                return true;
            else
                throw new ArgumentException("You must provide valid GeneralAccountingEvents to process", nameof(container));
        }

        /// <summary>
        /// A fresh GeneralAccountingEventValidator validates each event against the scoped context.
        /// Results from all events are pooled, and the result constructor then drops those with the
        /// Valid code.
        /// </summary>
        protected override IRecordJournalContainerResult ValidateBusinessOperations(IScopedDictionary context, IRecordJournalContainer container)
        {
            List<IValidationResult> accumulatedValidationResults = new List<IValidationResult>();
            foreach (var generalAccountingEvent in container.GeneralAccountingEventList)
            {
                AggregateValidator<IGeneralAccountingEvent> generalAccountingEventValidator = new GeneralAccountingEventValidator();
                var validationResults = generalAccountingEventValidator.ValidateAggregate(context, generalAccountingEvent);
                accumulatedValidationResults.AddRange(validationResults.ToList());
            }

            return new RecordJournalContainerResult(accumulatedValidationResults);
        }

        /// <summary>
        /// Reads the BusinessEventEntity instances held in the scoped dictionary under the
        /// factory's entity name, and reports the RecordId of each general, non-system one.
        /// </summary>
        protected override IRecordJournalContainerResult MapBusinessEntityToResult(
            IRecordJournalContainer container,
            IScopedDictionary scopedDictionary,
            IExecutionContext executionContext)
        {
            string businessEventEntityName = new BusinessEventEntityFactory().ForEntityName;
            var modifiedBusinessEvents = scopedDictionary.GetBusinessEntities<BusinessEventEntity>(businessEventEntityName);
            // Where and Select are deferred, so the filtering runs when RecordJournalIds is
            // enumerated. ValidationResults is empty because the constructor receives null, and
            // UpdatedRecordJournalId stays 0.
            return new RecordJournalContainerResult {
                RecordJournalIds = modifiedBusinessEvents
                        .Where(a => a.Type == (int)BusinessEventType.General && !a.IsSystem)
                        .Select(p => p.RecordId)
            };
        }
    }
}
