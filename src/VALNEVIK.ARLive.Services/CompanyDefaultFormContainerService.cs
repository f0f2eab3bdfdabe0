using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Saves company default forms and reads or sets the default form name for a given form type.
    /// </summary>
    public class CompanyDefaultFormContainerService : ContainerService<ICompanyDefaultFormContainer, ICompanyDefaultFormContainerResult>, ICompanyDefaultFormContainerService
    {
        /// <summary>
        /// Initializes the new business operation tree.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="container">The container.</param>
        /// <returns>The business operation tree.</returns>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ICompanyDefaultFormContainer container)
        {
            Tree<IBusinessOperation> businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            // Lazy defers the query until a later step reads the value. The result is cached, so
            // it runs at most once per tree.
            businessOperationTree.SetScopedValue(ScopedValues.AllCompanyDefaultForms,
                                                 new Lazy<IDictionary<Int32, ICompanyDefaultFormProjection>>(() =>
                                                     new CompanyDefaultFormQueryRepository().GetAll(executionContext)));

            // The lambda captures the container, so FormType is read when the value is first
            // requested, not when the tree is built.
            businessOperationTree.SetScopedValue(ScopedValues.InitialCompanyDefaultForm, new Lazy<ICompanyDefaultForm>(() =>
                                                                                                                        new CompanyDefaultFormQueryRepository().GetByFormType(executionContext,
                                                                                                                                                                              container.CompanyDefaultForm.FormType)));
            return businessOperationTree;
        }

        /// <summary>
        /// Validates the container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns><c>true</c> if the container holds a company default form.</returns>
        protected override Boolean ValidateContainer(ICompanyDefaultFormContainer container)
        {
            // ValidateBusinessOperations and BuildBusinessOperationTree use CompanyDefaultForm
            // without checking it, so null is rejected here.
            if (container.CompanyDefaultForm == null)
            {
                throw new ArgumentException("You must provide an CompanyDefaultFormContainer to process", "container");
            }

            return true;
        }

        /// <summary>
        /// Validates the business operations.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="container">The container.</param>
        /// <returns>The validation result.</returns>
        protected override ICompanyDefaultFormContainerResult ValidateBusinessOperations(IScopedDictionary context, ICompanyDefaultFormContainer container)
        {
            var companyDefaultFormValidator = new CompanyDefaultFormValidator();
            return new CompanyDefaultFormContainerResult(companyDefaultFormValidator.ValidateAggregate(context, container.CompanyDefaultForm));
        }

        /// <summary>
        /// Maps the business entity to result.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="entity">The scoped dictionary.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>A new, empty result.</returns>
        protected override ICompanyDefaultFormContainerResult MapBusinessEntityToResult(ICompanyDefaultFormContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // Validation results come only from ValidateBusinessOperations; a successful save
            // returns an empty result.
            return new CompanyDefaultFormContainerResult();
        }

        /// <summary>
        /// Builds the business operation tree.
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree.</param>
        /// <param name="container">The container.</param>
        /// <returns>The business operation tree.</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ICompanyDefaultFormContainer container)
        {
            var service = new CompanyDefaultFormService();

            // IsNew decides between insert and update. An update is given the aggregate root
            // already loaded in the tree as the database copy.
            if (container.CompanyDefaultForm.IsNew)
            {
                service.InsertItem(businessOperationTree, container.CompanyDefaultForm);
            }
            else
            {
                service.UpdateItem(businessOperationTree, container.CompanyDefaultForm, businessOperationTree.GetDatabaseAggregateRoot<ICompanyDefaultForm>());
            }
            return businessOperationTree;
        }
        #region - Container Service Interface Methods -

        /// <summary>
        /// Gets the company default form by form type.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="formType">Type of the form.</param>
        /// <returns>The name of the default form.</returns>
        public String GetCompanyDefaultFormByFormType(IExecutionContext executionContext, CompanyDefaultFormType formType)
        {
            // A fresh, empty container is used only to set up the tree and its lazy scoped values.
            // No form from the caller is involved.
            var operationTree = InitializeNewBusinessOperationTree(executionContext, ARLiveDynamicType<ICompanyDefaultFormContainer>.NewInstance());
            return new CompanyDefaultFormService().GetCompanyDefaultFormByFormType(operationTree, formType);
        }

        /// <summary>
        /// Sets the company default form by form type.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="formType">Type of the form.</param>
        /// <param name="formName">Name of the form.</param>
        /// <returns>The container result.</returns>
        public ICompanyDefaultFormContainerResult SetCompanyDefaultFormByFormType(IExecutionContext executionContext, CompanyDefaultFormType formType, String formName)
        {
            // A null result means no form is stored for this type yet, so a new item is created
            // with FormType set.
            ICompanyDefaultForm companyDefaultForm = new CompanyDefaultFormQueryRepository().GetByFormType(executionContext, formType);

            if (companyDefaultForm == null)
            {
                companyDefaultForm = new CompanyDefaultFormService().GetNewItem();
                companyDefaultForm.FormType = formType;
            }

            // The name is applied to both an existing form and a new one, so the save inserts or
            // updates as IsNew dictates.
            companyDefaultForm.FormName = formName;
            var container = new CompanyDefaultFormContainer { CompanyDefaultForm = companyDefaultForm };
            return ProcessContainer(container, executionContext, true);
        }
        #endregion - Container Service Interface Methods -

        #region - Nested Class - Result

        /// <summary>
        /// Represents the Result of a CompanyDefaultFormContainerService operation call
        /// </summary>
        [Serializable]
        public class CompanyDefaultFormContainerResult : ICompanyDefaultFormContainerResult
        {
            /// <summary>
            /// Initializes a new instance of the CompanyDefaultFormContainerResult class
            /// </summary>
            public CompanyDefaultFormContainerResult()
            {
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            /// <summary>
            /// Initializes a new instance of the CompanyDefaultFormContainerResult class with the specified validation results
            /// </summary>
            public CompanyDefaultFormContainerResult(IEnumerable<IValidationResult> validationResults)
            {
                // Results with code None are dropped, and ToList fixes the filtered set once.
                // Empty input gives an empty list.
                ValidationResults =
                    validationResults.Where(x => x.Code != ValidationCodes.None).ToList();
            }

            /// <summary>
            /// Gets or sets a collection of validation results from the CompanyDefaultFormContainerService operation
            /// </summary>
            public IEnumerable<IValidationResult> ValidationResults { get; set; }
        }

        #endregion
    }
}
