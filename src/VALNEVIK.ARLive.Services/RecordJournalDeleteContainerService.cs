/*
 * Deletes general accounting events by id through the record journal container pipeline. Delete
 * and BulkDelete both go through DeleteCore, which loads the events, maps them into a new
 * container and passes it to ProcessContainer with the ignore-warning flag. Only the validation
 * results are returned. Tree initialization stores a lazily loaded map of business event lines for
 * those events in the scoped values. BuildBusinessOperationTree has GeneralAccountingService add
 * the delete operations, and ValidateBusinessOperations gathers delete-validator results for each
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Keeps the base record journal pipeline but swaps in delete behaviour for tree building,
    /// validation and result mapping.
    /// </summary>
    public class RecordJournalDeleteContainerService :
        RecordJournalContainerService
    {
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IRecordJournalContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // Wrapped in Lazy, so the line query runs only when the value is first read. The event
            // ids are taken from the container at that moment, not when the tree is initialized.
            businessOperationTree.SetScopedValue(ScopedValues.BusinessEventLines, new Lazy<IDictionary<int, IBusinessEventLineProjection>>(() =>
                new BusinessEventLineQueryRepository().GetBusinessEventLineByOriginalEventIds(executionContext,
                    container.GeneralAccountingEventList.Select(x => x.Id).ToArray())));

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IRecordJournalContainer container)
        {
            var service = new GeneralAccountingService();
            service.DeleteItems(businessOperationTree, container.GeneralAccountingEventList.ToList());
            return businessOperationTree;
        }

        protected override IRecordJournalContainerResult ValidateBusinessOperations(IScopedDictionary context, IRecordJournalContainer container)
        {
            var results = new List<IValidationResult>();

            foreach (var generalAccountingEvent in container.GeneralAccountingEventList)
            {
                // A new validator is made for each event, and results from every event are
                // combined, so one failing event does not stop the others from being checked.
                var validationResults = new GeneralAccountingEventDeleteValidator().ValidateAggregate(context, generalAccountingEvent);
                results.AddRange(validationResults.ToList());
            }
            return new RecordJournalContainerResult(results);
        }

        protected override bool ValidateContainer(IRecordJournalContainer container)
        {
            // Only a null list is rejected. An empty list passes, and validation then simply has
            // nothing to loop over.
            if (container.GeneralAccountingEventList == null)
            {
                throw new System.ArgumentException("You must provide an GeneralAccountingEvent to process", nameof(container));
            }

            return true;
        }

        protected override IRecordJournalContainerResult MapBusinessEntityToResult(IRecordJournalContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            return new RecordJournalContainerResult(null);
        }

        #region IGeneralAccountingService

        public IEnumerable<IValidationResult> Delete(IExecutionContext executionContext, int eventId, bool ignoreWarning)
        {
            // The single id is wrapped in an array so both entry points share DeleteCore.
            return DeleteCore(executionContext, ignoreWarning, new int[] { eventId });
        }

        public IEnumerable<IValidationResult> BulkDelete(IExecutionContext executionContext, int[] eventIds, bool ignoreWarning)
        {
            return DeleteCore(executionContext, ignoreWarning, eventIds);
        }

        private IEnumerable<IValidationResult> DeleteCore(IExecutionContext executionContext, bool ignoreWarning, params int[] eventIds)
        {
            var container = new RecordJournalContainer();
            PrepareGeneralAccountingEventList(container, executionContext, eventIds);
            // ignoreWarning is passed on to the base pipeline.
            var results = ProcessContainer(container, executionContext, ignoreWarning);

            return results.ValidationResults;
        }

        private void PrepareGeneralAccountingEventList(IRecordJournalContainer container, IExecutionContext executionContext, params int[] eventIds)
        {
            var queryRepository = new BusinessEventQueryRepository();
            var generalAccountingEventList = queryRepository.GetBusinessEventByEventIds(executionContext, eventIds);

            // If no ids are found, this throws a HuxleyValidationException with
            // CannotFindSelectedId and the requested id array as its business object, instead of
            // returning validation results. If only some ids are found, only those events go into
            // the container.
            if (generalAccountingEventList.Count <= 0)
            {
                throw new HuxleyValidationException(new StartPayRunContainerService.ValidationResult()
                { BusinessObject = eventIds, Code = ValidationCodes.CannotFindSelectedId, Severity = Severity.Error });
            }

            // Only the values of the returned lookup are mapped, each one turned into a general
            // accounting event.
            var gaEvents = generalAccountingEventList.Select(a => a.Value).Select(GeneralAccountingService.MapToGeneralAccountingEvent).ToList();

            container.GeneralAccountingEventList = gaEvents;
        }

        #endregion
    }
}
