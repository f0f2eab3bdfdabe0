/*
 * Validates a domain entity by looking up the validator mapped to its runtime type and running it
 * against a scoped context of reference data; no business operations are built or run. The context
 * is a business-operation tree. When the container carries pay-super reference data, the tree is
 * filled directly from that data. Otherwise the base tree gets extra dictionaries that are loaded
 * lazily from query repositories. ValidateBusinessOperations receives that context and chooses
 * aggregate, whole-entity or per-property validation. GetValidationRules separately lists the
 * rules for a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Paging;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class ValidationContainerService : ContainerService<IValidationContainer, IValidationContainerResult>, IValidationContainerService
    {
        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules(IExecutionContext executionContext,
            IValidationRulesContainer container)
        {
            // A type with no mapped validator yields an empty sequence rather than null, so
            // callers can enumerate the result without a null check.
            var validator = GetValidator(container.ValidationRulesForType);
            return validator == null
                ? Enumerable.Empty<IBusinessRuleDescriptor>()
                : validator.GetValidationRules(container.ValidationRulesForType);
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IValidationContainer container)
        {
            var referenceData = container.ReferenceData;
            // Reference data of this interface replaces the base tree entirely. Any other
            // reference data falls through to the repository-backed path below.
            if (referenceData != null && referenceData is IPaySuperValidationReferenceData)
            {
                return InitializeBusinessOperationTreeFromReferenceData(executionContext, referenceData as IPaySuperValidationReferenceData);
            }
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // Each lookup is wrapped in Lazy, so its repository query runs only when a validator
            // first reads that scoped value. A validation that never touches a dictionary never
            // triggers that query.
            businessOperationTree.SetScopedValue(ScopedValues.PaySuperSummaries, new Lazy<IDictionary<int, IPaySuperSummaryProjection>>(() =>
            {
                var paySuperSummaryQueryRepository = new PaySuperSummaryQueryRepository();
                return paySuperSummaryQueryRepository.GetAll(executionContext);
            }));

            //Lazy load on demand
            businessOperationTree.SetScopedValue(ScopedValues.IdentifierSequenceNumbers, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() =>
            {
                var sequenceNumberQueryRepository = new SequenceNumberQueryRepository();
                return sequenceNumberQueryRepository.GetIdentifierSequenceNumbers(executionContext);
            }));

            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
            {
                var employeePayrollDetailQueryRepository = new EmployeePayrollDetailQueryRepository();
                // DateTime.Today is read when the Lazy is first evaluated, not when the tree is
                // built.
                return employeePayrollDetailQueryRepository.GetAll(executionContext, DateTime.Today);
            }));

            // This is a second view of the same payroll details, re-keyed by employee id. It is
            // built from GetEmployeePayrollDetails() on the tree, so it relies on the entry set
            // just above.
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsKeyedByEmployeeId, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                businessOperationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            businessOperationTree.SetScopedValue(ScopedValues.PaySuperEmployees, new Lazy<IDictionary<int, IPaySuperEmployeeProjection>>(() =>
            {
                var paySuperEmployeeQueryRepository = new PaySuperEmployeeRegistrationQueryRepository();
                return paySuperEmployeeQueryRepository.GetAll(executionContext);
            }));

            // Payroll settings are loaded eagerly here, unlike the other lookups, because the
            // payroll category query below needs the default federal wages and hours category ids.
            // The Lazy captures this loaded instance.
            var payrollSettings = new PayrollSettingsQueryRepository().GetAll(executionContext);

            businessOperationTree.SetScopedValue(ScopedValues.PayrollCategories, new Lazy<IDictionary<int, IPayrollCategoryProjection>>(() =>
            {
                var payrollCategoryQueryRepository = new PayrollCategoryQueryRepository();
                return payrollCategoryQueryRepository.GetAll(executionContext, payrollSettings.DefaultFederalWagesPayrollCategoryId, payrollSettings.DefaultFederalHoursPayrollCategoryId);
            }));

            businessOperationTree.SetScopedValue(ScopedValues.Cards, new Lazy<IDictionary<int, ICardProjection>>(() =>
            {
                var cardQueryRepository = new CardQueryRepository();
                // Only employee cards are loaded into the Cards scope.
                return cardQueryRepository.GetByCardType(executionContext, CardType.Employee);
            }));

            return businessOperationTree;
        }

        private Tree<IBusinessOperation> InitializeBusinessOperationTreeFromReferenceData(IExecutionContext executionContext,
            IPaySuperValidationReferenceData referenceData)
        {
            // Uses a fresh tree with a new root instead of the base initializer, so the context
            // holds only the execution context and the values set here. Accounts, preferences and
            // super funds come only from the reference data on this path.
            var businessOperationTree = new Tree<IBusinessOperation>(new RootBusinessOperation());
            businessOperationTree.SetScopedValue(ScopedValues.ExecutionContext, executionContext);
            businessOperationTree.SetScopedValue(ScopedValues.Cards, referenceData.Cards);
            businessOperationTree.SetScopedValue(ScopedValues.Accounts, referenceData.Accounts);
            businessOperationTree.SetScopedValue(ScopedValues.CompanyPreferences, referenceData.CompanyPreferences);
            businessOperationTree.SetScopedValue(ScopedValues.AccountingProperties, referenceData.AccountingProperties);
            businessOperationTree.SetScopedValue(ScopedValues.UserPreferences, referenceData.UserPreferences);
            businessOperationTree.SetScopedValue(ScopedValues.PayrollCategories, referenceData.PayrollCategories);
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails, referenceData.EmployeePayrollDetails);
            // Computed immediately from the supplied details, whereas the repository path re-keys
            // them only on first use.
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsKeyedByEmployeeId, referenceData.EmployeePayrollDetails.ToDictionaryAsEmployeeId());
            businessOperationTree.SetScopedValue(ScopedValues.PaySuperSummaries, referenceData.PaySuperSummaries);
            businessOperationTree.SetScopedValue(ScopedValues.SuperFunds, referenceData.SuperFunds);
            businessOperationTree.SetScopedValue(ScopedValues.PaySuperEmployees, referenceData.PaySuperEmployees);
            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IValidationContainer container)
        {
            //validation does not have business operations
            return businessOperationTree;
        }

        protected override IValidationContainerResult MapBusinessEntityToResult(IValidationContainer container, IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            // The validation result is created in ValidateBusinessOperations, so any caller that
            // reaches this mapping step gets an exception.
            throw new NotSupportedException("ProcessBusinessOperationTree() should convert to result.");
        }

        protected override bool ValidateContainer(IValidationContainer container)
        {
            // A missing entity is reported by throwing, so this check never returns false.
            if (container.Entity == null) throw new ArgumentException("You must provide an Entity to validate");
            return true;
        }

        private IValidator GetValidator(Type entityType) => ValidatorMapping.GetValidator(entityType);

        protected override IValidationContainerResult ValidateBusinessOperations(IScopedDictionary context, IValidationContainer container)
        {
            IDomainObject entity = container.Entity;
            var entityType = entity.GetType();
            var containerResult = new ValidationContainerResult();
            // The validator is dynamic, and the entity is cast to dynamic at each call, so the
            // validator's overload is chosen by the entity's concrete runtime type. If no
            // validator is mapped, an empty result is returned, with no validation results added.
            dynamic validator = GetValidator(entityType);
            if (validator == null) return containerResult;

            if (container.ValidateAggregate)
            {
                // Aggregate mode requires an IAggregateValidator. Its single result is returned on
                // its own, and PropertyNames is not consulted.
                if (!(validator is IAggregateValidator)) throw new InvalidCastException(string.Format("Validator ({0}) must be an aggregate validator.", validator.GetType().FullName));
                containerResult.AddValidationResult(validator.ValidateAggregate(context, (dynamic)entity));
                return containerResult;
            }

            var propertyNames = container.PropertyNames.ToList();
            // With no property names, the whole entity is validated once. Otherwise each name gets
            // its own Validate call, and the results are added in list order. For example,
            // ["Name", "Email"] produces two calls and two results, and a name listed twice is
            // validated twice.
            if (propertyNames.IsNullOrEmpty())
            {
                containerResult.AddValidationResult(validator.Validate(context, (dynamic)entity));
            }
            else
            {
                foreach (var propertyName in propertyNames)
                {
                    containerResult.AddValidationResult(validator.Validate(context, (dynamic)entity, propertyName));
                }
            }

            return containerResult;
        }
    }
}
