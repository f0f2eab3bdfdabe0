/*
 * Saves a single category through the shared container-service pipeline by overriding the hooks of
 * ContainerService. A container without a category is rejected with an exception, and the category
 * is checked with CategoryValidator against the scoped context. The business operation tree
 * receives an insert for a new category, or otherwise an update. The mapped result carries no
 * entity data, so callers get feedback only through validation results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;


namespace VALNEVIK.ARLive.Services
{
    public class CategoryDetailContainerService : ContainerService<ICategoryContainer, ICategoryDetailContainerResult>, ICategoryDetailContainerService
    {
        protected override Boolean ValidateContainer(ICategoryContainer container)
        {
            // A missing category throws rather than returning false, so the caller gets an
            // ArgumentException naming the container parameter.
            if (container.Category == null)
            {
                throw new ArgumentException("You must provide an CategoryContainer to process", "container");
            }

            return true;
        }

        protected override ICategoryDetailContainerResult ValidateBusinessOperations(IScopedDictionary context, ICategoryContainer container)
        {
            var categoryValidator = new CategoryValidator();
            // The cast throws InvalidCastException if the category is not an ISAPICategory, and
            // the result constructor drops entries whose code is None.
            return new CategoryDetailContainerResult(categoryValidator.ValidateAggregate(context, (ISAPICategory)container.Category));
        }

        protected override ICategoryDetailContainerResult MapBusinessEntityToResult(ICategoryContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // Nothing from the saved entity is mapped back, so this result holds only an empty
            // validation list.
            return new CategoryDetailContainerResult();
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ICategoryContainer container)
        {
            var service = new CategoryService();

            // IsNew picks the operation: a new category is inserted, and an existing one is
            // updated together with the database aggregate root held by the tree.
            if (container.Category.IsNew)
            {
                service.InsertItem(businessOperationTree, (ISAPICategory)container.Category);                
            }
            else
            {
                service.UpdateItem(businessOperationTree, (ISAPICategory)container.Category, businessOperationTree.GetDatabaseAggregateRoot<ISAPICategory>());
            }
            return businessOperationTree;
        }

        #region - Nested Class - Result

        /// <summary>
        /// Represents the Result of a CategoryDetailContainerService operation call
        /// </summary>
        [Serializable]
        public class CategoryDetailContainerResult : ICategoryDetailContainerResult
        {
            /// <summary>
            /// Initializes a new instance of the CategoryDetailContainerResult class
            /// </summary>
            public CategoryDetailContainerResult()
            {
                // An empty sequence rather than null lets callers enumerate ValidationResults
                // without a null check.
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            /// <summary>
            /// Initializes a new instance of the CategoryDetailContainerResult class with the specified validation results
            /// </summary>
            public CategoryDetailContainerResult(IEnumerable<IValidationResult> validationResults)
            {
                // ToList runs the filter once, so results with codes None, A and B leave a list
                // holding only A and B.
                ValidationResults =
                    validationResults.Where(x => x.Code != ValidationCodes.None).ToList();
            }

            /// <summary>
            /// Gets or sets a collection of validation results from the CategoryDetailContainerService operation
            /// </summary>
            public IEnumerable<IValidationResult> ValidationResults { get; set; }
        }
        #endregion
    }
}
