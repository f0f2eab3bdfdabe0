/*
 * Produces and recalculates employee payment templates for a pay run. Every entry point first
 * seeds a business-operation tree with the container's reference data: payroll details, settings,
 * tax tables, categories, category registers, user preferences and the pay run. The pipeline path
 * then adds template-building operations and an under-eighteen SG check, and collects both outputs
 * with visitors. The four calculate and recalculate methods reuse the same seeding with a null
 * execution context. They hand the tree straight to PayRunTemplateService for one edited line,
 * skipping the build and process steps. Validation always passes and yields an empty list.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.Huxley.Domain.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.Services
{
    public class PayRunTemplateContainerService : ContainerService<IPayRunTemplateReferenceDataContainer, IPayRunTemplateContainerResult>, IPayRunTemplateContainerService
    {
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IPayRunTemplateReferenceDataContainer container)
        {
            // Every SetScopedValue below dereferences ReferenceDataContainer, so a missing one is
            // rejected here. The error names "container" as the parameter, not the inner property.
            if (container.ReferenceDataContainer == null)
            {
                throw new ArgumentNullException("container", "ReferenceDataContainer is missing in the container.");
            }

            // A bare root is used rather than the default operation tree, so only the values set
            // below are in scope.
            var businessOperationTree = new Tree<IBusinessOperation>(new RootBusinessOperation());
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails, container.ReferenceDataContainer.EmployeePayrollDetails);
            // The employee-id dictionary is built only on first read. It is derived from the same
            // EmployeePayrollDetails stored just above.
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsAsDictionaryOfEmployeeId,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => container.ReferenceDataContainer.EmployeePayrollDetails.ToDictionaryAsEmployeeId()));

            businessOperationTree.SetScopedValue(ScopedValues.PayrollSettings, container.ReferenceDataContainer.PayrollSettings);
            businessOperationTree.SetScopedValue(ScopedValues.TaxTables, container.ReferenceDataContainer.TaxTables);
            businessOperationTree.SetScopedValue(ScopedValues.PayrollCategories, container.ReferenceDataContainer.PayrollCategories);
            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollCategoryRegisters, container.ReferenceDataContainer.EmployeePayrollCategoryRegisters);
            businessOperationTree.SetScopedValue(ScopedValues.UserPreferences, container.ReferenceDataContainer.UserPreferences);
            businessOperationTree.SetScopedValue(ScopedValues.PayRun, container.PayRun);

			// The Lazy defers reading the flag from the reference data until an operation asks for
			// it.
			businessOperationTree.SetScopedValue(ScopedValues.IsSuperContributionsCapEnabled, new Lazy<bool>(() => container.ReferenceDataContainer.IsSuperContributionsCapEnabled));

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IPayRunTemplateReferenceDataContainer container)
        {
            // Adds the template operations for the pay run and its unprocessed timesheets to the
            // tree.
            new PayRunTemplateService().GetEmployeePaymentTemplates(
                businessOperationTree, container.PayRun, container.UnprocessedTimesheets);

            // Reads the pay run and payroll details back from the tree's scope, which depends on
            // InitializeNewBusinessOperationTree having set them.
            businessOperationTree.AddChild(new NeedCheckSGAmountForUnderEighteenEmployeeOperation(businessOperationTree.GetPayRun(), businessOperationTree.GetEmployeePayrollDetails()));
            return businessOperationTree;
        }

        /// <summary>
        /// Builds the result only from two visitors over the tree, one per output.
        /// ValidationResults stays the empty list from the constructor.
        /// </summary>
        public override IPayRunTemplateContainerResult ProcessBusinessOperationTree(IPayRunTemplateReferenceDataContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            return new PayRunTemplateContainerResult
                   {
                       EmployeePaymentTemplates = businessOperationTree.Apply(new EmployeePaymentTemplateVisitor(), a => a.EmployeePaymentTemplates),
                       NeedCheckSGAmountForUnderEighteenEmployee = businessOperationTree.Apply(new NeedCheckSGAmountForUnderEighteenEmployeeVisitor(), a => a.NeedCheckSGAmountForUnderEighteenEmployee)
                   };
        }

        protected override bool ValidateContainer(IPayRunTemplateReferenceDataContainer container)
        {
            return true;
        }

        protected override IPayRunTemplateContainerResult ValidateBusinessOperations(IScopedDictionary context, IPayRunTemplateReferenceDataContainer container)
        {
            // Returns a result with no templates and an empty validation list.
            return new PayRunTemplateContainerResult();
        }

        public IEmployeePaymentTemplate RecalculateAmount(IPayRunTemplateReferenceDataContainer container,
            IEmployeePaymentTemplate employeePaymentTemplate, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            // No execution context is available here, so the tree holds only the container's
            // reference data.
            var operationTree = InitializeNewBusinessOperationTree(null, container);
            return new PayRunTemplateService().RecalculateAmount(operationTree, container.PayRun, employeePaymentTemplate,
                container.UnprocessedTimesheets, editedLine);
        }

        public IEmployeePaymentTemplate RecalculateHours(IPayRunTemplateReferenceDataContainer container,
            IEmployeePaymentTemplate employeePaymentTemplate, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            var operationTree = InitializeNewBusinessOperationTree(null, container);
            // Like RecalculateAmount, this passes the container's unprocessed timesheets; the
            // Calculate variants below do not.
            return new PayRunTemplateService().RecalculateHours(operationTree, container.PayRun, employeePaymentTemplate, container.UnprocessedTimesheets, editedLine);
        }

        public IEmployeePaymentTemplate CalculateAmount(IPayRunTemplateReferenceDataContainer container,
            IEmployeePaymentTemplate employeePaymentTemplate, IEmployeePaymentTemplateFinancialLine editedLine)
        {
            var operationTree = InitializeNewBusinessOperationTree(null, container);
            // Unlike the Recalculate variants, no timesheets are passed, only the pay run,
            // template and edited line.
            return new PayRunTemplateService().CalculateAmount(operationTree, container.PayRun, employeePaymentTemplate, editedLine);
        }

        public IEmployeePaymentTemplate CalculateHours(IPayRunTemplateReferenceDataContainer container,
            IEmployeePaymentTemplate employeePaymentTemplate, IEmployeePaymentTemplateHourlyLine editedLine)
        {
            var operationTree = InitializeNewBusinessOperationTree(null, container);
            // The edited line here is an hourly line, while the other three methods take a
            // financial line.
            return new PayRunTemplateService().CalculateHours(operationTree, container.PayRun, employeePaymentTemplate, editedLine);
        }

		#region IContainerResult

		/// <summary>
		/// ValidationResults starts as an empty list, but EmployeePaymentTemplates stays null
		/// unless it is set.
		/// </summary>
		public class PayRunTemplateContainerResult : IPayRunTemplateContainerResult
        {
            public PayRunTemplateContainerResult()
            {
                ValidationResults = new List<IValidationResult>();
            }
            
            public IEnumerable<IValidationResult> ValidationResults { get; set; }
            public IList<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }
            public bool NeedCheckSGAmountForUnderEighteenEmployee { get; set; }
        }

		#endregion
	}
}
