/*
 * Saves a purchase bill by filling in the hooks of the generic container service for purchase bill
 * containers. Setup registers lazily evaluated lookups on the operation tree under ScopedValues
 * keys, so each repository query runs only if some operation reads that value. Building the tree
 * either inserts or updates the purchase event through PurchaseEventService; a new bill can also
 * get a supplier ABN update taken from the OCR value. Sequence number and inventory pool visitors
 * are added to the base visitors, and the result is read back from the saved purchase bill
 * business event.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace VALNEVIK.ARLive.Services
{
    public class PurchaseBillContainerService : ContainerService<IPurchaseBillContainer, IPurchaseBillEventContainerResult>, IPurchaseBillEventContainerService
    {
        /// <summary>
        /// Starts from the base tree and adds the caches. Each Lazy defers its query until first
        /// read, and that one result is then shared by every operation in the tree that reads it.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IPurchaseBillContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            //Prepare Dictionaries for validation caching
            var cardIds = (container.PurchaseEvent.CardId != null) ? new[] { container.PurchaseEvent.CardId.Value } : new int[0];
            businessOperationTree.SetScopedValue(ScopedValues.Cards, new Lazy<IDictionary<int, ICardProjection>>(() => new CardQueryRepository().GetByIds(executionContext, cardIds)));

            // Only financial lines with a JobId count, and duplicates stay, so two lines on job 7
            // give [7, 7]. ToArray runs now, so the ids are fixed at setup even though the query
            // runs later.
            var jobIds = container.PurchaseEvent.Lines.OfType<IPurchaseEventFinancialLine>().Where(a => a.JobId != null).Select(a => a.JobId.GetValueOrDefault()).ToArray();
            businessOperationTree.SetScopedValue(ScopedValues.Jobs, new Lazy<IDictionary<int, IJobProjection>>(() => new JobQueryRepository().GetByIdsWithParents(executionContext, jobIds)));

            // This one item id array feeds the item, inventory item and inventory pool lookups
            // below.
            var itemIds = container.PurchaseEvent.Lines.OfType<IPurchaseEventItemLine>().Where(a => a.ItemId != null).Select(a => a.ItemId.GetValueOrDefault()).ToArray();
            businessOperationTree.SetScopedValue(ScopedValues.Items, new Lazy<IDictionary<int, IItemProjection>>(() => new ItemQueryRepository().GetByIds(executionContext, itemIds)));
            businessOperationTree.SetScopedValue(ScopedValues.InventoryItems, new Lazy<IDictionary<int, IInventoryItemProjection>>(() => new InventoryItemQueryRepository().GetInventoryItemsByItemIds(executionContext, itemIds)));
            // The pool query's values are converted with InventoryPoolService.Map, keeping the
            // same keys.
            businessOperationTree.SetScopedValue(ScopedValues.InventoryPools, new Lazy<IDictionary<int, ISAPIInventoryPool>>(() => new InventoryPoolQueryRepository().GetPoolsByItemId(executionContext, itemIds).ToDictionary(a => a.Key, a => InventoryPoolService.Map(a.Value))));
            // Locations and the default location are loaded without reference to the bill's lines.
            businessOperationTree.SetScopedValue(ScopedValues.Locations, new Lazy<IDictionary<int, ILocationProjection>>(() => new LocationQueryRepository().GetAll(executionContext)));
            businessOperationTree.SetScopedValue(ScopedValues.DefaultLocation, new Lazy<ILocationProjection>(() => new LocationQueryRepository().GetDefaultLocation(executionContext)));
            
            // The id is copied into a local before the lambdas capture it, so the queries use the
            // id as it is at setup.
            var purchaseEventId = container.PurchaseEvent.Id;            
            businessOperationTree.SetScopedValue(ScopedValues.SettlementDate, new Lazy<DateTime>(() => new PurchaseQueryRepository().GetLastPaymentSettlementDate(executionContext, purchaseEventId)));
            // For an existing bill, the update branch in BuildBusinessOperationTree passes
            // GetDatabaseAggregateRoot's result as the stored version.
            businessOperationTree.SetScopedValue(ScopedValues.DatabaseAggregateRoot, new Lazy<ISAPIPurchaseEvent>(() => new PurchaseQueryRepository().GetPurchaseEvent(executionContext, purchaseEventId)));

            businessOperationTree.SetScopedValue(ScopedValues.SequenceNumbers, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() => new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));
            // Holds sequence number allocations of the AppliedToInvoice event type.
            businessOperationTree.SetScopedValue<ScopedValues, Lazy<IEventSequenceNumberAllocationProjection>>(ScopedValues.AppliedSequenceNumbers, new Lazy<IEventSequenceNumberAllocationProjection>(() => new SequenceNumberQueryRepository().GetAllocatedSequenceNumbersByIdentifierSequenceEventType(executionContext, IdentifierSequenceEventType.AppliedToInvoice)));

            // These two lambdas capture the container itself, not a copied value. DateOccurred is
            // therefore read when the Lazy is first evaluated, not at setup.
            businessOperationTree.SetScopedValue(ScopedValues.AdjustmentEvents, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetAdjustmentEventByBusinessEventDate(executionContext, container.PurchaseEvent.DateOccurred)));
            businessOperationTree.SetScopedValue(ScopedValues.IsPLJournalAvailable, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetProfitAndLossJournalTransactionByDate(executionContext, container.PurchaseEvent.DateOccurred)));

            businessOperationTree.SetScopedValue(ScopedValues.ProfitSplitsDictionary, new Lazy<IDictionary<int, IProfitSplit>>(() => new ProfitSplitQueryRepository().GetAll(executionContext)));

            return businessOperationTree;
        }

        /// <summary>
        /// Keeps the base visitors and appends factories, so each call to a factory creates a new
        /// visitor instance.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            visitors.Add(() => new SequenceNumberVisitor());
            visitors.Add(() => new InventoryPoolVisitor());

            return visitors;
        }

        /// <summary>
        /// IsNew selects insert or update. Only the insert path can add the supplier ABN operation.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IPurchaseBillContainer container)
        {
            var businessService = new PurchaseEventService();

            if (container.PurchaseEvent.IsNew)
            {
                businessService.InsertItem(businessOperationTree, (ISAPIPurchaseEvent)container.PurchaseEvent);
                AddSupplierAbnUpdateOperation(businessOperationTree, container);
            }
            else
            {
                // Passes the incoming event together with the stored one, so the service has both
                // versions of the bill for the update.
                businessService.UpdateItem(businessOperationTree, (ISAPIPurchaseEvent)container.PurchaseEvent, businessOperationTree.GetDatabaseAggregateRoot<ISAPIPurchaseEvent>());
            }

            return businessOperationTree;
        }

        /// <summary>
        /// Adds nothing when the OCR ABN is null or empty or the bill has no card. Australia puts
        /// the value in the second constructor argument and New Zealand in the third. Any other
        /// region adds no operation.
        /// </summary>
        private static void AddSupplierAbnUpdateOperation(Tree<IBusinessOperation> businessOperationTree, IPurchaseBillContainer container)
        {
            if (!string.IsNullOrEmpty(container.OcrAbn))
            {
                if (container.PurchaseEvent.CardId != null)
                {
                    switch (businessOperationTree.GetComplianceRegion())
                    {
                        case ComplianceRegion.Australia:
                            businessOperationTree.AddChild(new SupplierAbnUpdateBusinessOperation(container.PurchaseEvent.CardId.Value, container.OcrAbn, null));
                            break;
                        case ComplianceRegion.NewZealand:
                            businessOperationTree.AddChild(new SupplierAbnUpdateBusinessOperation(container.PurchaseEvent.CardId.Value, null, container.OcrAbn));
                            break;
                    }
                }
            }
        }

        protected override bool ValidateContainer(IPurchaseBillContainer container)
        {
            // A missing purchase event throws an ArgumentException that names the container
            // parameter.
            if (container.PurchaseEvent == null)
            {
                throw new ArgumentException("You must provide a SaleEvent to process", "container");
            }

            // A container in template edit mode is rejected, so only true is ever returned.
            if (container.IsInEditTemplateMode)
            {
                throw new NotSupportedException("Templates are not supported in the new stack.");
            }

            return true;
        }

        /// <summary>
        /// Returns a new empty result without inspecting the context or the container, so this hook
        /// adds no validation findings.
        /// </summary>
        protected override IPurchaseBillEventContainerResult ValidateBusinessOperations(IScopedDictionary context, IPurchaseBillContainer container)
        {
            return ARLiveDynamicType<IPurchaseBillEventContainerResult>.NewInstance();
        }

        protected override IPurchaseBillEventContainerResult MapBusinessEntityToResult(IPurchaseBillContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            var entityName = new BusinessEventEntityFactory().ForEntityName;

            // Single throws unless exactly one saved business event is a non-system PurchaseBill,
            // so zero matches or two matches both fail here.
            var purchaseBillEvent = scopedDictionary.GetBusinessEntities<Huxley.Domain.LLBLGen.EntityClasses.BusinessEventEntity>(entityName).Single(x => x.Type == (int)BusinessEventType.PurchaseBill && !x.IsSystem);
            var containerResult = ARLiveDynamicType<IPurchaseBillEventContainerResult>.NewInstance();
            containerResult.SavedPurchaseId = purchaseBillEvent.RecordId;
            containerResult.SavedCardId = purchaseBillEvent.CardId;
            // SavedEventId is filled from the entity's Description field.
            containerResult.SavedEventId = purchaseBillEvent.Description;
            // A null lifecycle uid or uid becomes the default value of its type instead of
            // throwing.
            containerResult.SavedLifecycleUid = purchaseBillEvent.LifecycleUid.GetValueOrDefault();
            containerResult.SavedUid = purchaseBillEvent.Uid.GetValueOrDefault();
            return containerResult;
        }
    }
}
