using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Models;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.BusinessOperations.SuperannuationCategory;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.PayrollEngine.Utility;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Starts a pay run. It builds the operation tree from the pay run parameters, validates those
    /// parameters and returns the pay run, its parameters and the reference data the pay run needs.
    /// </summary>
    public class StartPayRunContainerService : ContainerService<IStartPayRunContainer, IStartPayRunContainerResult>
    {
        [Serializable]
        public class ValidationResult : IValidationResult
        {
            public Severity Severity { get; set; }

            public object BusinessObject { get; set; }

            public String PropertyName { get; set; }

            public ValidationCodes Code { get; set; }

            public object[] Parameters { get; set; }
        }

        [Serializable]
        public class StartPayRunContainerResult : IStartPayRunContainerResult
        {
            public StartPayRunContainerResult()
            {
                ValidationResults = Enumerable.Empty<IValidationResult>();
            }

            /// <summary>
            /// Only results whose code is not Valid are kept, so an input where everything is valid
            /// gives an empty list. ToList copies the filtered results once, so the filter is not
            /// re-run on each enumeration.
            /// </summary>
            public StartPayRunContainerResult(IEnumerable<IValidationResult> validationResults)
            {
                ValidationResults = validationResults.Where(x => x.Code != ValidationCodes.Valid).ToList();
            }

            public IEnumerable<IValidationResult> ValidationResults { get; set; }

            public bool HasActivePayRun { get; set; }

            public IPayRun PayRun { get; set; }

            public IPayRunParameters PayRunParameters { get; set; }

            public IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

            public bool MigratingSuperannuationGuaranteeInPayrun { get; set; }
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IStartPayRunContainer container)
        {
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            // Every scoped value below is wrapped in a Lazy, so its query runs only when something
            // first reads it. For employee payroll details the query is chosen at that moment: the
            // whole payroll year for an auto-sent zero pay run, all employees at the payment date
            // when no EmployeeId filter is set, otherwise just that one employee.
            operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext, container.PayRunParameters.PaymentDate);

            // Let's load all the employee payroll details we can to make sure a lazy loaded value is ready for the pay run to use
            operationTree.SetScopedValue(
                ScopedValues.EmployeePayrollDetails,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    container.PayRunParameters.Filter.IsAutoSendingZeroPayRun
                    ? new EmployeePayrollDetailQueryRepository().GetAll(executionContext, DateUtility.GetPayrollYear(container.PayRunParameters.PaymentDate))
                    : container.PayRunParameters.Filter.EmployeeId == null
                    ? new EmployeePayrollDetailQueryRepository().GetAll(executionContext, container.PayRunParameters.PaymentDate)
                    : new EmployeePayrollDetailQueryRepository().GetByEmployeeIds(executionContext, new List<int> { container.PayRunParameters.Filter.EmployeeId.Value }, container.PayRunParameters.PaymentDate)));

            // Setup an employee payroll details dictionary of all items we have already loaded
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsDictionary,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            // Stash away the super default rates flag for later use
            operationTree.SetScopedValue(ScopedValues.PayrollSettingsSuperannuationRate,
                new Lazy<IDictionary<int, ICompanyPropertyProjection>>(
                    () => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(
                        executionContext,
                        KnownCompanyProperty.SuperannuationUsesATORate.GetEnumDescription())));

            // This uses the same lookup by company property name as the super rate flag, but for
            // the minimum wage setting.
            operationTree.SetScopedValue(ScopedValues.PayrollSettingsMinimumWage,
                new Lazy<IDictionary<int, ICompanyPropertyProjection>>(
                    () => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(
                        executionContext,
                        KnownCompanyProperty.UseATOMinimumWage.GetEnumDescription())));

            // Let's pre-load the licence for the context so that it is available to the Document Generation 
            // Business Operations during the final DB Operation processing
            operationTree.SetScopedValue(ScopedValues.Licence,
                new Lazy<ILicenceProjection>(() => new LicenceQueryRepository().GetLicence(executionContext)));

            // The cap flag is worked out from the captured execution context the first time it is
            // read, not when the tree is built.
            operationTree.SetScopedValue(ScopedValues.IsSuperContributionsCapEnabled,
                new Lazy<bool>(() => OperationTreeExtensions.GetIsSuperContributionsCapEnabled(executionContext)));

            return operationTree;
        }

        /// <summary>
        /// The pay run operations are added first. Any super migration operations are added after
        /// them as further children of the same tree.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IStartPayRunContainer container)
        {
            // We will initialize the pay run related operations
            var payRunService = new PayRunService();
            // InitializePayRun returns the tree used from here on, so the result must be assigned
            // back.
            businessOperationTree = payRunService.InitializePayRun(businessOperationTree, container.PayRunParameters);

            // Before we allow the user to create pay runs for the new super law, we need to go through a migration process.
            // Once we have converted employees and categories, and standardised company preferences over to the new system, this 
            // migrating flag will be set to false, and allow pay runs to be created.
            // Once flag has been turned off, we will cause this check to fail.
            var migratingSuperannuationGuarantee = businessOperationTree.GetIsMigratingSuperGuarantee2022();

            // Retrieve the current year from the payroll settings our of the tree
            var currentYear = businessOperationTree.GetPayrollSettings()?.CurrentYear ?? DateTime.Now.GetPayrollYear();

            // Payment date is determined by the users choice of payment date 'this pay period', 'next pay period' and so on
            var payRunYear = container.PayRunParameters.PaymentDate.GetPayrollYear();

            //  If the user is creating a pay run that is part of the next financial year, we will run the migration
            if (payRunYear > currentYear)
            {
                // Migration happens only when all three hold: the pay run falls in a later payroll
                // year than the current one, that year is 2023 or later, and the migrating flag is
                // not already set. For example, with a current year of 2022 and a payment date in
                // payroll year 2023 it runs; with both in 2023 it does not. Setting the flag
                // afterwards stops a second migration being added to this tree.
                if (payRunYear >= 2023 && !migratingSuperannuationGuarantee)
                {
                    // The category updates are added before the company property update, so they
                    // come first among the children.
                    Do2022SuperannuationMigration(businessOperationTree);

                    //  Update the properties of the company which allows pay runs to be paid in the next financial year
                    businessOperationTree.AddChild(new UpdateCompanyPropertiesMigratingSuperannuationGuarantee2022BusinessOperations(true));

                    // The payroll settings we are using are not from the database, they are from LLBL. These settings
                    // need to be set to true, else it sends back an empty dictionary
                    businessOperationTree.SetScopedValue(ScopedValues.IsMigratingSuperGuarantee2022, true);
                }
            }

            return businessOperationTree;
        }

        /// <summary>
        /// A null PayRunParameters throws instead of returning false. Later steps read
        /// PayRunParameters without any null check.
        /// </summary>
        protected override bool ValidateContainer(IStartPayRunContainer container)
        {
            if (container.PayRunParameters == null)
                throw new ArgumentException("You must provide PayRunParameters to process", "container");
            return true;
        }

        protected override IStartPayRunContainerResult ValidateBusinessOperations(IScopedDictionary context, IStartPayRunContainer container)
        {
            var validator = new PayRunParametersValidator();
            // Results with code Valid are dropped by the StartPayRunContainerResult constructor.
            var results = validator.ValidateAggregate(context, container.PayRunParameters);
            return new StartPayRunContainerResult(results);
        }

        /// <summary>
        /// Reads the pay run, its parameters and the reference data out of the tree as it stands in
        /// memory. The tree's first child must be a RootPayRunOperation, otherwise this throws.
        /// HasActivePayRun and MigratingSuperannuationGuaranteeInPayrun are always false here.
        /// </summary>
        public IStartPayRunContainerResult ProcessBusinessOperationTreeWithoutDbOperations(IStartPayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Only the first child is checked; any later children are not looked at.
            var rootPayRunOperation = businessOperationTree.Children.FirstOrDefault();
            if (rootPayRunOperation == null)
                throw new InvalidOperationException("RootPayRunOperation is missing.");
            if (!(rootPayRunOperation.Item is RootPayRunOperation))
                throw new InvalidOperationException("RootPayRunOperation is an invalid node.");

            // Nothing is ever added to this list, so the result carries no validation results.
            var validationResults = new List<IValidationResult>();
            // We need to get the pay run that was created
            var payRun = businessOperationTree
                .Apply(new FindBusinessOperationVisitor<PayRunOperation, IPayRun>(a => a.PayRun), v => v.Results)
                .FirstOrDefault();

            // Find the pay run parameters that were created
            var payRunParameters = businessOperationTree
                .Apply(new FindBusinessOperationVisitor<PayRunParametersOperation, IPayRunParameters>(a => a.PayRunParameters), v => v.Results)
                .FirstOrDefault();

            var employeePayrollDetails = businessOperationTree
                .Apply(new FindBusinessOperationVisitor<EmployeePayrollDetailOperation, IEmployeePayrollDetailProjection>(a => a.Instance), v => v.Results);

            // Let's build up the ReferenceDataContainer
            var referenceDataContainer = ARLiveDynamicType<IPayRunReferenceDataContainer>.NewInstance();

            referenceDataContainer.PayrollSettings = businessOperationTree.GetPayrollSettings();
            // ToDictionary throws ArgumentException if two employee payroll detail operations
            // share an Id.
            referenceDataContainer.EmployeePayrollDetails = employeePayrollDetails.ToDictionary(a => a.Id, a => a);
            referenceDataContainer.TaxTables = businessOperationTree.GetTaxTables();
            referenceDataContainer.PayrollCategories = businessOperationTree.GetPayrollCategories();
            referenceDataContainer.EmployeePayrollCategoryRegisters = businessOperationTree.GetEmployeePayrollCategoryRegisters();
            referenceDataContainer.UserPreferences = businessOperationTree.GetCurrentUserPreferences();
            referenceDataContainer.EmployeePayrollDetailsEntitlementAccrual = businessOperationTree.GetEmployeePayrollDetailsEntitlementAccrual();

            referenceDataContainer.LinkedPayrollCategoryMap = businessOperationTree.GetLinkedIPayrollCategoryMap();

            referenceDataContainer.StpPhaseStatus = businessOperationTree.GetStpPhaseStatus();

            referenceDataContainer.Licence = businessOperationTree.GetLicence();

            referenceDataContainer.IsSuperContributionsCapEnabled = businessOperationTree.GetIsSuperContributionsCapEnabled();

            return new StartPayRunContainerResult(validationResults)
                             {
                                 HasActivePayRun = false,
                                 PayRun = payRun,
                                 PayRunParameters = payRunParameters,
                                 ReferenceDataContainer = referenceDataContainer, 
                                 MigratingSuperannuationGuaranteeInPayrun = false
                             };
        }

        /// <summary>
        /// The flag is read with a default of false. It is true only when
        /// BuildBusinessOperationTree ran the 2022 migration on this tree.
        /// </summary>
        public override IStartPayRunContainerResult ProcessBusinessOperationTree(IStartPayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            var toReturn = ProcessBusinessOperationTreeWithoutDbOperations(container, executionContext, businessOperationTree);

            // If the above operation tree has the migrating super guarantee flag set to true, then we should propagate that through the result

            if (businessOperationTree.GetScopedValue<ScopedValues, bool>(ScopedValues.IsMigratingSuperGuarantee2022, false, false, null))
            {
                // The tree is transformed before the reference data is patched, and the flag on
                // the result is set only on this path.
                TransformBusinessOperationTree(executionContext, businessOperationTree);

                toReturn.MigratingSuperannuationGuaranteeInPayrun = true;

                // Set the new values of the payroll categories that have been modified only in memory
                businessOperationTree
                    .GetScopedValue<ScopedValues, List<IPayrollCategoryProjection>>(ScopedValues.PayrollCateogriesToBeModified, true, null, null)
                    .ForEach(p =>
                        {
                            // Categories from the migration that are missing from the reference
                            // data are skipped rather than added.
                            if (toReturn.ReferenceDataContainer.PayrollCategories.ContainsKey(p.Id))
                            {
                                // Only CalculationBasis is copied across, so the returned
                                // reference data reflects the migrated basis while every other
                                // category field stays as loaded.
                                toReturn.ReferenceDataContainer.PayrollCategories[p.Id].CalculationBasis = p.CalculationBasis;
                            }
                        });
            }

            return toReturn;
        }

        /// <summary>
        /// Always returns a result with no validation results and every other property left at its
        /// default.
        /// </summary>
        protected override IStartPayRunContainerResult MapBusinessEntityToResult(IStartPayRunContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return new StartPayRunContainerResult();
        }

        // Payroll January 2022 changes
        private void Do2022SuperannuationMigration(Tree<IBusinessOperation> businessOperationTree)
        {
            // Builds one calculation basis update per category returned by the migration utility.
            // It also stores those categories under PayrollCateogriesToBeModified, where
            // ProcessBusinessOperationTree reads them back to patch the reference data.
            var payrollCategories = businessOperationTree.GetPayrollCategories().Values.ToList();
            var defaultGrossWagesCategoryId = businessOperationTree.GetPayrollSettings().DefaultGrossWagesPayrollCategoryId;
            // The year is fixed, so the rates are always those for 2022 and 2023, whatever year
            // the pay run falls in. A pay run in 2024 still migrates with these two rates.
            var year = 2022;
            var defaultSgRateCurrentYear = year.GetAtoDefaultSuperannuationRateFromYear();
            var defaultSgRateNextYear = (year + 1).GetAtoDefaultSuperannuationRateFromYear();

            // Amending agreements clarifications -> https://www.ato.gov.au/Business/Superannuation/Super-guarantee---work-out-whether-an-amount-is-salary-or-wages/?=redirected_superguaranteea2z-papercontracts
            var paycats = (PayrollEngine.Utility.PayrollUtility
                .SuperGuaranteeCalculationBasisMigration(payrollCategories, defaultGrossWagesCategoryId, defaultSgRateCurrentYear, defaultSgRateNextYear));

            // EMPLOYEES AND CATEGORIES
            paycats.ForEach(payrollCategory =>
            {
                // Each category gets its own update operation, added as a child after the pay run
                // operations.
                businessOperationTree.AddChild(
                    new SuperannuationCategoryCalculationBasisUpdateBusinessOperation(
                        payrollCategory.Id,
                        payrollCategory.CalculationBasis.Value));
            });

            // FOR BLOCK #3 see the last part of OperationTreeExtensions.InitializeDefaultPayrollOperationTree method

            businessOperationTree.SetScopedValue(ScopedValues.PayrollCateogriesToBeModified, paycats);
        }
    }
}
