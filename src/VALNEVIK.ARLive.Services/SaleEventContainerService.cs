/*
 * Saves a sale event by filling in the steps of the ContainerService pipeline. It rejects
 * containers with no sale or in template mode, and seeds the operation tree with lazily loaded
 * lookup data for the sale's card, jobs, items, locations, sequence numbers and accounting events.
 * It then adds insert or update operations through SaleEventService and appends sequence-number
 * and inventory-pool visitors. Finally it reads the saved business event back into a result. Each
 * lookup is wrapped in Lazy, so its query runs only if an operation or visitor reads that scoped
 * value.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;

namespace VALNEVIK.ARLive.Services
{
    public class SaleEventContainerService : ContainerService<ISaleEventContainer, ISaleEventContainerResult>, ISaleEventContainerService
    {
        /// <summary>
        /// Calls the base setup first and then layers the sale-specific scoped values on top. Id
        /// arrays are computed now, while the queries are deferred until first read.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ISaleEventContainer container)
        {
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // A sale with no CardId gives an empty array, so the card lookup is asked for no ids
            // rather than failing on a missing value.
            var cardIds = container.SaleEvent.CardId.HasValue
                ? new[] { container.SaleEvent.CardId.Value }
                : new int[0];

            operationTree.SetScopedValue(ScopedValues.CardById, new Lazy<IDictionary<int, ICardProjection>>(() =>
                new CardQueryRepository()
                    .GetByIds(executionContext, cardIds)));

            // Only financial lines with a JobId contribute, and duplicates are kept: two lines on
            // job 7 give [7, 7].
            var jobIds = container.SaleEvent.Lines.OfType<ISaleEventFinancialLine>().Where(a => a.JobId.HasValue).Select(a => a.JobId.GetValueOrDefault()).ToArray();

            operationTree.SetScopedValue(ScopedValues.JobsWithParentsById, new Lazy<IDictionary<int, IJobProjection>>(() =>
                new JobQueryRepository()
                    .GetByIdsWithParents(executionContext, jobIds)));

            // This one item id array feeds three lookups: items, inventory items and inventory
            // pools.
            var itemIds = container.SaleEvent.Lines.OfType<ISaleEventItemLine>().Where(a => a.ItemId.HasValue).Select(a => a.ItemId.GetValueOrDefault()).ToArray();

            operationTree.SetScopedValue(ScopedValues.ItemById, new Lazy<IDictionary<int, IItemProjection>>(() =>
                new ItemQueryRepository()
                    .GetByIds(executionContext, itemIds)));

            operationTree.SetScopedValue(ScopedValues.InventoryItemByItemIds, new Lazy<IDictionary<int, IInventoryItemProjection>>(() =>
                new InventoryItemQueryRepository()
                    .GetInventoryItemsByItemIds(executionContext, itemIds)));

            // Each pool keeps its item id key, and only its value is converted through
            // InventoryPoolService.Map.
            operationTree.SetScopedValue(ScopedValues.InventoryPoolsByItemIds, new Lazy<IDictionary<int, ISAPIInventoryPool>>(() =>
                new InventoryPoolQueryRepository()
                    .GetPoolsByItemId(executionContext, itemIds)
                    .ToDictionary(a => a.Key, a => InventoryPoolService.Map(a.Value))));

            operationTree.SetScopedValue(ScopedValues.AllLocationsById, new Lazy<IDictionary<int, ILocationProjection>>(() =>
                new LocationQueryRepository()
                    .GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.DefaultLocation, new Lazy<ILocationProjection>(() =>
                new LocationQueryRepository()
                    .GetDefaultLocation(executionContext)));

            // The id is copied into a local so the lazy lambdas below capture this value rather
            // than re-reading the container.
            var saleEventId = container.SaleEvent.Id;

            operationTree.SetScopedValue(ScopedValues.LastPaymentSettlementDate, new Lazy<DateTime>(() =>
                new SaleQueryRepository()
                    .GetLastPaymentSettlementDate(executionContext, saleEventId)));

            // The update path in BuildBusinessOperationTree reads the stored sale through
            // GetDatabaseAggregateRoot.
            operationTree.SetScopedValue(ScopedValues.DatabaseAggregateRoot, new Lazy<ISAPISaleEvent>(() => new SaleQueryRepository().GetSaleEvent(executionContext, saleEventId)));

            operationTree.SetScopedValue(ScopedValues.IdentifierSequenceNumbersByType, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() =>
                 new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));

            // Allocations are fetched for the SaleInvoice event type as a whole, not filtered by
            // this sale.
            operationTree.SetScopedValue<ScopedValues, Lazy<IEventSequenceNumberAllocationProjection>>(ScopedValues.AllocatedSequenceNumbers, new Lazy<IEventSequenceNumberAllocationProjection>(() =>
                 new SequenceNumberQueryRepository().GetAllocatedSequenceNumbersByIdentifierSequenceEventType(executionContext, Huxley.API.Enums.IdentifierSequenceEventType.SaleInvoice)));

            // Unlike the id-based lookups, this lambda and the next capture the container itself.
            // DateOccurred is therefore read when the value is first used, not when it is
            // registered.
            operationTree.SetScopedValue(ScopedValues.AdjustmentEventByBusinessEventDate, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() =>
              new GeneralAccountingEventQueryRepository().GetAdjustmentEventByBusinessEventDate(executionContext, container.SaleEvent.DateOccurred)));

            operationTree.SetScopedValue(ScopedValues.ProfitAndLossJournalTransactionsByBusinessEventDate, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() =>
              new GeneralAccountingEventQueryRepository().GetProfitAndLossJournalTransactionByDate(executionContext, container.SaleEvent.DateOccurred)));

            operationTree.SetScopedValue(ScopedValues.AllProfitSplitsById, new Lazy<IDictionary<int, Huxley.API.Entities.ProfitSplit.IProfitSplit>>(() =>
             new ProfitSplitQueryRepository().GetAll(executionContext)));
            return operationTree;
        }

        /// <summary>
        /// The new visitors are appended after whatever the base list holds. Factories are stored
        /// rather than instances, so each use can create a fresh visitor.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new SequenceNumberVisitor());
            visitors.Add(() => new InventoryPoolVisitor());
            return visitors;
        }

        /// <summary>
        /// IsNew chooses between insert and update. Both casts throw InvalidCastException if the
        /// SaleEvent does not implement ISAPISaleEvent.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ISaleEventContainer container)
        {
            SaleEventService saleEventService = new SaleEventService();

            if (container.SaleEvent.IsNew)
                saleEventService.InsertItem(businessOperationTree, (ISAPISaleEvent)container.SaleEvent);
            else
                saleEventService.UpdateItem(businessOperationTree, (ISAPISaleEvent)container.SaleEvent, businessOperationTree.GetDatabaseAggregateRoot<ISAPISaleEvent>());

            return businessOperationTree;
        }

        /// <summary>
        /// Invalid input is reported by throwing, so this override never returns false.
        /// </summary>
        protected override bool ValidateContainer(ISaleEventContainer container)
        {
            if (container.SaleEvent == null)
            {
                throw new ArgumentException("You must provide a SaleEvent to process", nameof(container));
            }
            if (container.IsInEditTemplateMode)
            {
                throw new NotSupportedException("Templates are not supported in the new stack.");
            }
            return true;
        }

        /// <summary>
        /// Always returns an empty result, whose ValidationResults is an empty sequence, so no
        /// business-rule messages come from this service.
        /// </summary>
        protected override ISaleEventContainerResult ValidateBusinessOperations(IScopedDictionary context, ISaleEventContainer container)
        {
            return new SaleEventContainerResult();
        }

        /// <summary>
        /// Looks among the operated BusinessEventEntity records for the single non-system sale
        /// event. Single throws if there is none or more than one.
        /// </summary>
        protected override ISaleEventContainerResult MapBusinessEntityToResult(ISaleEventContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            var operatedEntityName = new BusinessEventEntityFactory().ForEntityName;
            var newBusinessEvent = scopedDictionary
                .GetBusinessEntities<BusinessEventEntity>(operatedEntityName)
                .Single(x => x.Type == (int)CoreEventType.SaleEvent && x.IsSystem == false);

            // The business event's Description is returned as SavedEventId, and RecordId is
            // returned as the sale id.
            return new SaleEventContainerResult
            {
                SavedSaleId = newBusinessEvent.RecordId,
                SavedCardId = newBusinessEvent.CardId,
                SavedEventId = newBusinessEvent.Description,
                SavedUid = newBusinessEvent.Uid
            };
        }

        /// <summary>
        /// A private result type, so callers see it only through ISaleEventContainerResult.
        /// </summary>
        private class SaleEventContainerResult : ISaleEventContainerResult
        {
            public SaleEventContainerResult()
            {
                // Starting with an empty sequence means ValidationResults is never null unless a
                // caller sets it to null.
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            public int SavedSaleId { get; set; }

            public int? SavedCardId { get; set; }

            public string SavedEventId { get; set; }

            public Guid? SavedUid { get; set; }

            public IEnumerable<IValidationResult> ValidationResults { get; set; }
        }
    }
}
