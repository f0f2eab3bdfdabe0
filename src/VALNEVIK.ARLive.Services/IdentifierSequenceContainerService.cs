/*
 * Answers an identifier-sequence request by returning every sequence the query repository holds,
 * without adding any business operations. Container validation always passes, the operation tree
 * is handed back unchanged, and operation validation yields an empty dynamic result. The data
 * itself is filled in by MapBusinessEntityToResult, which builds a fresh result and sets it from
 * GetAllSequences. That public method can also be called directly with only an execution context.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.DataAccessLayer;
using VALNEVIK.ARLive.QueryRepository.Repositories;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Service used to process a request for identifier sequences using a client container.
    /// </summary>
    public class IdentifierSequenceContainerService :
        ContainerService<IIdentifierSequenceContainer, IIdentifierSequenceContainerResult>,
        IIdentifierSequenceContainerService
    {
        public IEnumerable<IIdentifierSequenceProjection> GetAllSequences(IExecutionContext executionContext)
        {
            // A new repository is created on every call, so nothing is cached between requests.
            var sequences = new IdentifierSequenceQueryRepository().GetAllSequences(executionContext);

            // Only the Values of the returned collection are exposed, so any keys it carries are
            // dropped.
            return sequences.Values;
        }

        protected override bool ValidateContainer(IIdentifierSequenceContainer container) => true;

        /// <summary>
        /// No operations are added, so processing runs on the tree exactly as it was passed in.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IIdentifierSequenceContainer container) => businessOperationTree;

        protected override IIdentifierSequenceContainerResult ValidateBusinessOperations(IScopedDictionary context, IIdentifierSequenceContainer container) => Dynamic.ARLiveDynamicType<IIdentifierSequenceContainerResult>.NewInstance();

        protected override IIdentifierSequenceContainerResult MapBusinessEntityToResult(IIdentifierSequenceContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            var result = Dynamic.ARLiveDynamicType<IIdentifierSequenceContainerResult>.NewInstance();
            result.IdentifierSequences = GetAllSequences(executionContext);
            return result;
        }
    }
}
