/*
 * Validates one pay-run entity with the validator mapped to its runtime type, reading lookups from
 * a scoped operation tree. The tree is built from caller-supplied reference data when present.
 * Otherwise the default payroll tree is used, with employee payroll details loaded lazily.
 * ValidateBusinessOperations runs the validator over the whole aggregate, the whole entity, or
 * each named property in turn, and gathers everything into one result object. GetValidationRules
 * uses the same type-to-validator lookup to describe the rules instead of checking an entity.
 */
namespace VALNEVIK.ARLive.Services
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using VALNEVIK.ARLive.API;
  using VALNEVIK.ARLive.API.Container.Services;
  using VALNEVIK.ARLive.API.Operations;
  using VALNEVIK.ARLive.API.Operations.EntityResolver;
  using VALNEVIK.ARLive.API.Repositories;
  using VALNEVIK.ARLive.BusinessLayer.Security.Permissions;
  using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
  using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
  using VALNEVIK.ARLive.BusinessOperations.Core;
  using VALNEVIK.ARLive.QueryRepository.Repositories;
  using VALNEVIK.ARLive.QueryRepository.Utilities;
  using VALNEVIK.Huxley.API;
  using VALNEVIK.Huxley.API.Core.Validation;
  using VALNEVIK.Huxley.API.Extensions;
  using VALNEVIK.Huxley.API.Operations;
  using VALNEVIK.Huxley.API.Operations.EntityResolver;
  using VALNEVIK.Huxley.API.Projections;
  using VALNEVIK.Huxley.API.Repositories;
  using VALNEVIK.Huxley.ApplicationServices.Container.API;
  using VALNEVIK.Huxley.ApplicationServices.ImportExport;
  using VALNEVIK.Huxley.ApplicationServices.Projection;
  using VALNEVIK.Huxley.Utilities.API;
  using VALNEVIK.Huxley.Utilities.Core;

  public class PayRunValidationContainerService : ContainerService<IPayRunValidationContainer, IPayRunValidationContainerResult>, IPayRunValidationContainerService
  {
    /// <summary>
    /// Initializes the new business operation tree.
    /// </summary>
    /// <param name="executionContext">The execution context.</param>
    /// <param name="container">The container.</param>
    protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IPayRunValidationContainer container)
    {
      // When ReferenceData is supplied, a new tree with a root operation is filled from it alone
      // and returned early. The base tree and the default payroll setup are skipped, so validators
      // read only what the caller passed in.
      if (container.ReferenceData != null)
      {
        var tree = new Tree<IBusinessOperation>(new RootBusinessOperation());
        tree.SetScopedValue(ScopedValues.CategoryValidationProjections, container.ReferenceData.Categories);
        tree.SetScopedValue(ScopedValues.CardValidationProjections, container.ReferenceData.Cards);
        tree.SetScopedValue(ScopedValues.AccountValidationProjections, container.ReferenceData.Accounts);
        tree.SetScopedValue(ScopedValues.CompanyPreferences, container.ReferenceData.CompanyPreferences);
        tree.SetScopedValue(ScopedValues.PayrollSettings, container.ReferenceData.PayrollSettings);
        tree.SetScopedValue(ScopedValues.PayrollCategories, container.ReferenceData.PayrollCategories);
        tree.SetScopedValue(ScopedValues.EmployeePayrollDetails, container.ReferenceData.EmployeePayrollDetails);
        // Employee payroll details are stored twice: once as given, and once keyed by employee id
        // through ToDictionaryAsEmployeeId, so validators can fetch one employee's details
        // directly.
        tree.SetScopedValue(ScopedValues.EmployeePayrollDetailsDictionary, container.ReferenceData.EmployeePayrollDetails.ToDictionaryAsEmployeeId());
        tree.SetScopedValue(ScopedValues.EmployeePayrollCategoryRegisters, container.ReferenceData.EmployeePayrollCategoryRegisters);
        tree.SetScopedValue(ScopedValues.JobValidationProjections, container.ReferenceData.Jobs);
        tree.SetScopedValue(ScopedValues.PayRun, container.ReferenceData.PayRun);
        tree.SetScopedValue(ScopedValues.CustomListValueValidationProjections, container.ReferenceData.CustomListValues);
        tree.SetScopedValue(ScopedValues.EmploymentClassificationValidationProjection, container.ReferenceData.EmploymentClassifications);
        tree.SetScopedValue(ScopedValues.StpPhaseStatus, container.ReferenceData.StpPhaseStatus);
        tree.SetScopedValue(ScopedValues.Licence, container.ReferenceData.Licence);
        return tree;
      }

      // Without reference data, the base tree is extended with the default payroll values. The two
      // employee detail entries below are then set afterwards.
      var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
      operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext);
      // Wrapped in Lazy so the query for details as of today's date runs only when a validator
      // first reads this value, not when the tree is built.
      operationTree.SetScopedValue<ScopedValues, IDictionary<int, IEmployeePayrollDetailProjection>>(ScopedValues.EmployeePayrollDetails, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => new EmployeePayrollDetailQueryRepository().GetAll(executionContext, DateTime.Today)));
      // This value reads employee details back through the tree, so it relies on the lazy entry
      // set on the previous line and triggers that query on first use.
      operationTree.SetScopedValue<ScopedValues, IDictionary<int, IEmployeePayrollDetailProjection>>(ScopedValues.EmployeePayrollDetailsDictionary, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

      return operationTree;
    }

        /// <summary>
        /// Builds the business operation tree.
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree.</param>
        /// <param name="container">The container.</param>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree( 
            Tree<IBusinessOperation> businessOperationTree,
            IPayRunValidationContainer container)
        {
            // Returned unchanged: every value validators need is already set as a scoped value in
            // InitializeNewBusinessOperationTree.
            return businessOperationTree;
        }

        /// <summary>
        /// Maps the business entity to result.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        protected override IPayRunValidationContainerResult MapBusinessEntityToResult(
            IPayRunValidationContainer container,
            IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            // Always throws, so a result for this container never comes from mapping a business
            // entity.
            throw new System.NotSupportedException("ProcessBusinessOperationTree() should convert to result.");
        }

        /// <summary>
        /// Validates the container.
        /// </summary>
        /// <param name="container">The container.</param>
        protected override bool ValidateContainer(IPayRunValidationContainer container)
        {
            // Only Entity is required here. The method either returns true or throws; it never
            // returns false.
            if (container.Entity == null)
            {
                throw new System.ArgumentException("You must provide an Entity to validate");
            }

            return true;
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <param name="entityType">The entity type.</param>
        private IValidator GetValidator(System.Type entityType)
        {
            // The lookup is keyed by the exact runtime type passed in. Both callers treat a null
            // return as "no validator for this type".
            return ValidatorMapping.GetValidator(entityType);
        }

        /// <summary>
        /// Validates the business operation tree.
        /// </summary>
        /// <param name="context">The scoped context.</param>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        protected override IPayRunValidationContainerResult ValidateBusinessOperations(
            IScopedDictionary context,
            IPayRunValidationContainer container)
        {
            var entity = container.Entity;
            var entityType = entity.GetType();
            var result = new PayRunValidationContainerResult();
            // Declared dynamic so the ValidateAggregate and Validate calls bind at run time to the
            // overload matching the entity's actual type. The entity is also cast to dynamic at
            // each call for that reason.
            dynamic validator = this.GetValidator(entityType);

            // An unmapped entity type yields an empty result, meaning nothing failed validation,
            // rather than an error.
            if (validator == null)
            {
                return result;
            }

            // Aggregate validation takes precedence, and PropertyNames is not read at all in that
            // branch.
            if (container.ValidateAggregate)
            {
                // Requesting aggregate validation from a validator that lacks IAggregateValidator
                // is an error, reported with the validator's full type name.
                if (!(validator is IAggregateValidator))
                {
                    throw new System.InvalidCastException(System.String.Format("Validator ({0}) must be an aggregate validator.", validator.GetType().FullName));
                }

                result.AddValidationResult(validator.ValidateAggregate(context, (dynamic)entity));
            }
            else
            {
                var propertyNames = container.PropertyNames.ToList();
                // An empty list validates the whole entity once. Otherwise each name gets its own
                // Validate call, appended in list order; for example, two names give two results,
                // and a repeated name is validated twice.
                if (propertyNames.IsNullOrEmpty())
                {
                    result.AddValidationResult(validator.Validate(context, (dynamic)entity));
                }
                else
                {
                    foreach (var propertyName in propertyNames)
                    {
                        result.AddValidationResult(validator.Validate(context, (dynamic)entity, propertyName));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a rules description that reflects information about what a certain validator checks.
        /// </summary>
        /// <param name="container">The container of validation parameters</param>
        /// <returns>A sequence of rule description objects</returns>
        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules(IExecutionContext executionContext, IPayRunValidationRulesContainer container)
        {
            // Works from ValidationRulesForType rather than an entity instance, and returns an
            // empty sequence when that type has no mapped validator.
            var validator = this.GetValidator(container.ValidationRulesForType);

            if (validator == null)
            {
                return Enumerable.Empty<IBusinessRuleDescriptor>();
            }

            return validator.GetValidationRules(container.ValidationRulesForType);
        }
    }
}
