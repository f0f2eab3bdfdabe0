/*
 * Creates, updates, deletes and reads profit splits through the ContainerService pipeline. The
 * abstract ProfitSplitContainerService holds the shared hooks: a lazy loader for the stored split
 * by Id when the incoming one is not new, plus default validation and mapping that return empty
 * results. ProfitSplitSaveContainerService queues an insert or an update, validates with
 * ProfitSplitValidator and maps the saved entity back to Ids; it also offers direct reads of the
 * current split and of all splits. ProfitSplitDeleteContainerService loads a split by Id, queues
 * its deletion and runs it through ProcessContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen.Helpers;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;


namespace VALNEVIK.ARLive.Services
{
    public abstract class ProfitSplitContainerService : ContainerService<IProfitSplitContainer, IProfitSplitContainerResult>, IProfitSplitContainerService
    {
        /// <summary>
        /// One result type serves every operation: save fills ProfitSplit and ProfitSplitId, and
        /// the reads fill ProfitSplit or ProfitSplitList. Members that an operation does not fill
        /// stay at their defaults.
        /// </summary>
        [Serializable]
        public class ProfitSplitContainerServiceResult : IProfitSplitContainerResult
        {
            public ProfitSplitContainerServiceResult()
            {
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            public ProfitSplitContainerServiceResult(IEnumerable<IValidationResult> validationResults)
            {
                // Drops results whose Code is ErrorCodes.OK and materialises the rest into a list.
                ValidationResults = (from x in validationResults where x.Code != ErrorCodes.OK select x).ToList();
            }

            public IEnumerable<IValidationResult> ValidationResults { get; set; }
            public IProfitSplit ProfitSplit { get; set; }
            public int ProfitSplitId { get; set; }
            public IEnumerable<IProfitSplit> ProfitSplitList { get; set; }
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IProfitSplitContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // For an existing split, the stored version is fetched by the incoming Id only when
            // the Lazy value is first read, so an unread entry costs no query.
            if (!container.ProfitSplit.IsNew)
            {
                businessOperationTree.SetScopedValue(ScopedValues.PreviousProfitSplit, new Lazy<IProfitSplit>(() =>
                {
                    var profitSplitQueryRepository = new ProfitSplitQueryRepository();
                    return profitSplitQueryRepository.GetById(executionContext, container.ProfitSplit.Id);
                }));
            }

            return businessOperationTree;
        }

        /// <summary>
        /// Default with no validation at all; only the save service overrides it, so delete uses
        /// this empty result.
        /// </summary>
        protected override IProfitSplitContainerResult ValidateBusinessOperations(IScopedDictionary context, IProfitSplitContainer container)
        {
            return new ProfitSplitContainerServiceResult();
        }

        protected override IProfitSplitContainerResult MapBusinessEntityToResult(IProfitSplitContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            // The default mapping returns a fresh instance from ARLiveDynamicType without reading
            // the saved entities.
            return ARLiveDynamicType<ProfitSplitContainerServiceResult>.NewInstance();
        }
    }

    public class ProfitSplitSaveContainerService : ProfitSplitContainerService
    {
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IProfitSplitContainer container)
        {
            // A new split becomes an insert and returns early; an existing one becomes an update
            // that pairs the incoming split with the stored aggregate root read from the tree.
            if (container.ProfitSplit.IsNew)
            {
                var service = new ProfitSplitService();
                service.InsertItem(businessOperationTree, container.ProfitSplit);
                return businessOperationTree;
            }

            IProfitSplit updatedProfitSplit = container.ProfitSplit;
            IProfitSplit previousProfitSplit = businessOperationTree.GetDatabaseAggregateRoot<IProfitSplit>();
            var profitSplitService = new ProfitSplitService();
            profitSplitService.UpdateItem(businessOperationTree, updatedProfitSplit, previousProfitSplit);

            return businessOperationTree;
        }
        


        protected override bool ValidateContainer(IProfitSplitContainer container)
        {
            // A null ProfitSplit is rejected with an ArgumentException whose parameter name is the
            // string ProfitSplitContainer; any non-null split passes.
            if (container.ProfitSplit == null)
            {
                throw new ArgumentException("You must provide a ProfitSplit to process", nameof(ProfitSplitContainer));
            }

            return true;
        }

        protected override IProfitSplitContainerResult ValidateBusinessOperations(IScopedDictionary context, IProfitSplitContainer container)
        {
            var profitSplitValidator = new ProfitSplitValidator();
            var validationResults = profitSplitValidator.ValidateAggregate(context, container.ProfitSplit);
            return new ProfitSplitContainerServiceResult(validationResults);
        }

        protected override IProfitSplitContainerResult MapBusinessEntityToResult(IProfitSplitContainer container, IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            // Reads the profit split entities from the scoped dictionary under the factory's
            // entity name and takes the first, which throws InvalidOperationException if there are
            // none. Its RecordId becomes ProfitSplitId, and Map builds the returned ProfitSplit.
            var result = ARLiveDynamicType<ProfitSplitContainerServiceResult>.NewInstance();
            var entityName = new ProfitSplitEntityFactory().ForEntityName;
            var profitSplit = scopedDictionary.GetBusinessEntities<ProfitSplitEntity>(entityName).First();
            result.ProfitSplitId = profitSplit.RecordId;
            result.ProfitSplit = Map(profitSplit);
            return result;
        }

        public ProfitSplitContainerServiceResult GetProfitSplit(IExecutionContext executionContext)
        {
            // A null from the repository leaves ProfitSplit null on the returned result rather
            // than failing.
            var profitSplit = new ProfitSplitQueryRepository().GetCurrentProfitSplit(executionContext);
            var response = new ProfitSplitContainerServiceResult();
            if (profitSplit != null)
            {
                response.ProfitSplit = profitSplit;
            }

            return response;
        }

        public ProfitSplitContainerServiceResult GetAllProfitSplits(IExecutionContext executionContext)
        {
            // Only the Values of the repository's result are returned; a null result leaves
            // ProfitSplitList null.
            var allProfitSplits = new ProfitSplitQueryRepository().GetAll(executionContext);
            var response = new ProfitSplitContainerServiceResult();
            if (allProfitSplits != null)
            {
                response.ProfitSplitList = allProfitSplits.Values;
            }

            return response;
        }

        /// <summary>
        /// Copies only identifiers: the split's RecordId becomes Id, and each allocation entity
        /// yields a new allocation carrying just its RecordId, in the entity collection's order. Id
        /// is assigned through dynamic, so an unsettable Id fails at run time rather than at
        /// compile time.
        /// </summary>
        private static IProfitSplit Map(ProfitSplitEntity source)
        {
            var result = ARLiveDynamicType<IProfitSplit>.NewInstance();
            ((dynamic)result).Id = source.RecordId;

            foreach (ProfitSplitAllocationEntity profitSplitAllocationEntity in source.ProfitSplitAllocations)
            {
                var profitSplitAllocation = ARLiveDynamicType<IProfitSplitAllocation>.NewInstance();
                ((dynamic)profitSplitAllocation).Id = profitSplitAllocationEntity.RecordId;
                result.ProfitSplitAllocations.Add(profitSplitAllocation);
            }
            return result;
        }
    }

    public class ProfitSplitDeleteContainerService : ProfitSplitContainerService
    {
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IProfitSplitContainer container)
        {
            // Queues a delete of the container's split; there is no insert or update branch here.
            var service = new ProfitSplitService();
            service.DeleteItem(businessOperationTree, container.ProfitSplit);
            return businessOperationTree;
        }

        /// <summary>
        /// Loads the split by id, wraps it in a new container and returns the ValidationResults
        /// that ProcessContainer reports, passing ignoreWarning through unchanged. If the
        /// repository finds nothing, ProfitSplit is null, which is the case ValidateContainer below
        /// rejects.
        /// </summary>
        public IEnumerable<IValidationResult> Delete(IExecutionContext executionContext, int profitSplitId, bool ignoreWarning)
        {
            var profitSplit = new ProfitSplitQueryRepository().GetById(executionContext, profitSplitId);

            var deleteProfitSplitContainer = new ProfitSplitContainer
            {
                ProfitSplit = profitSplit,
            };

            return ProcessContainer(deleteProfitSplitContainer, executionContext, ignoreWarning).ValidationResults;
        }

        protected override bool ValidateContainer(IProfitSplitContainer container)
        {
            // Same null check as the save service: it throws ArgumentException for a missing split
            // and otherwise passes.
            if (container.ProfitSplit == null)
            {
                throw new ArgumentException("You must provide a ProfitSplit to process", nameof(ProfitSplitContainer));
            }

            return true;
        }
    }
}
