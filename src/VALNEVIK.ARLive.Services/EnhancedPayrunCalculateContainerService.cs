/*
 * Calculates a pay run and returns the new pay run, its parameters and the reference data the
 * calculation used. InitializeNewBusinessOperationTree puts payroll settings and deferred lookups
 * into the tree's scope. BuildBusinessOperationTree then adds the pay run operations, plus a
 * one-time superannuation guarantee migration when the payment date moves into a later payroll
 * year. ProcessBusinessOperationTree reads the results back out of the tree and, when the
 * migration ran, commits it and copies the migrated calculation bases into the returned
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.BusinessOperations.SuperannuationCategory;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.BusinessOperations.PayRun;
using VALNEVIK.ARLive.BusinessOperations.PayRun.Calculate;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.PayrollEngine.Utility;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utils.Extensions;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.BusinessLayer.Validation;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

#nullable enable
namespace VALNEVIK.ARLive.Services
{
    public class EnhancedPayrunCalculateContainerService : ContainerService<IStartPayRunContainer, IStartPayRunContainerResult>
    {
        /// <summary>
        /// Seeds the tree's scope before any operation runs. Most lookups are wrapped in Lazy, so
        /// each query runs only when something first reads it. Payroll settings are loaded straight
        /// away because later lambdas read their default category ids and current year.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IStartPayRunContainer container)
        {
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            var payrollSettings = new PayrollSettingsQueryRepository().GetAll(executionContext);
            // Without an employee filter the id is 0, and the card, payroll detail and register
            // queries below are all called with 0.
            var employeeId = container.PayRunParameters.Filter.EmployeeId.HasValue ? container.PayRunParameters.Filter.EmployeeId.Value : 0;

            operationTree.SetScopedValue(ScopedValues.CardIncludingCardTypes, new Lazy<IDictionary<int, ICardProjection>>(() => new CardQueryRepository().GetCardByCardTypeAndId(executionContext, new CardType[] { CardType.Employee }, employeeId)));
            operationTree.SetScopedValue(ScopedValues.PayrollSettings, payrollSettings);
            operationTree.SetScopedValue(ScopedValues.TaxTables, new Lazy<IDictionary<int, ITaxTableProjection>>(() => new TaxTableQueryRepository().GetAll(executionContext)));
            operationTree.SetScopedValue(ScopedValues.PayrollCategories, new Lazy<IDictionary<int, IPayrollCategoryProjection>>(() => new PayrollCategoryQueryRepository().GetAll(executionContext, payrollSettings.DefaultFederalWagesPayrollCategoryId, payrollSettings.DefaultFederalHoursPayrollCategoryId)));
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => new EmployeePayrollDetailQueryRepository().GetByEmployeeIdsForPayRunCalculate(executionContext, new List<int> { employeeId }, container.PayRunParameters.PaymentDate)));
            // The lambda reads the EmployeePayrollDetails entry from the tree, so that entry must
            // already be set, as it is on the previous line.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsByEmployeeId, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            // This dictionary is used right away, so the payroll detail lookup runs here during
            // initialization instead of on first use.
            var employeePayrollDetailsByEmployeeId = operationTree.GetEmployeePayrollDetailsByEmployeeId();
            // Falls back to 0 when the employee has no payroll detail, and the registers and
            // entitlement accrual lookups below receive that 0.
            int employeePayRollDetailId = employeePayrollDetailsByEmployeeId.ContainsKey(employeeId) ? employeePayrollDetailsByEmployeeId[employeeId].Id : 0;

            operationTree.SetScopedValue(ScopedValues.EmployeePayrollCategoryRegisters, new Lazy<IList<IEmployeePayrollCategoryRegistersProjection>>(() => new EmployeePayrollCategoryRegistersQueryRepository().GetByEmployeePayRollDetailId(executionContext, employeePayRollDetailId, payrollSettings.CurrentYear, container.PayRunParameters.PaymentDate)));

            operationTree.SetScopedValue(ScopedValues.CustomListValues, new Lazy<IDictionary<int, ICustomListValueProjection>>(() => new CustomListValueQueryRepository().GetAll(executionContext)));
            operationTree.SetScopedValue(ScopedValues.EmployeeTagMappings, new Lazy<IDictionary<int, IEmployeeTagMappingProjection>>(() => new EmployeeTagMappingQueryRepository().GetAll(executionContext)));
            operationTree.SetScopedValue(ScopedValues.EmploymentClassifications, new Lazy<IDictionary<int, IEmploymentClassificationProjection>>(() => new EmploymentClassificationQueryRepository().GetAll(executionContext)));
            operationTree.SetScopedValue(ScopedValues.PayRunDocumentProjection, new Lazy<IPayRunDocumentProjection>(() => new PayRunDocumentQueryRepository().GetAll(executionContext)));
            // The accrual query takes the category registers from the tree, so the registers entry
            // set above has to exist before this Lazy is first read.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsEntitlementAccrual, new Lazy<IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection>>(() => new EmployeePayrollDetailsEntitlementAccrualQueryRepository().GetByEmployeePayRollDetailId(executionContext, employeePayRollDetailId, operationTree.GetEmployeePayrollCategoryRegisters(), container.PayRunParameters.PaymentDate)));
            operationTree.SetScopedValue(ScopedValues.LinkedPayrollCategoryMap, new Lazy<IDictionary<int, ILinkedPayrollCategoryMapProjection>>(() => new LinkedPayrollCategoryMapQueryRepository().GetAll(executionContext)));
            operationTree.SetScopedValue(ScopedValues.IdentifierSequenceNumbers, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() => new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));
            operationTree.SetScopedValue(ScopedValues.CompanyProperties, new Lazy<IDictionary<int, ICompanyPropertyProjection>>(() => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, new string[] { KnownCompanyProperty.IsSuperContributionsCapEnabled.GetEnumDescription() })));
            // Kept apart from the CompanyProperties entry above; this flag comes from the
            // execution context, not from that property query.
            operationTree.SetScopedValue(ScopedValues.IsSuperContributionsCapEnabled, new Lazy<bool>(() => executionContext.GetIsSuperContributionsCapEnabled()));
            return operationTree;
        }

        /// <summary>
        /// Runs after InitializeNewBusinessOperationTree, because the migration checks read payroll
        /// settings and payroll categories from the tree's scope.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IStartPayRunContainer container)
        {
            businessOperationTree = new PayRunService().InitializePayRun(businessOperationTree, container.PayRunParameters);

            bool isMigratingSuperannuationGuarantee2022 = businessOperationTree.GetIsMigratingSuperGuarantee2022();
            // Uses the payroll year of the current date when the tree holds no payroll settings.
            var currentPayrollYear = businessOperationTree.GetPayrollSettings()?.CurrentYear ?? DateUtility.GetPayrollYear(DateTime.Now);
            var selectedDateYear = DateUtility.GetPayrollYear(container.PayRunParameters.PaymentDate);

            // Do migration when..
            // current payroll year < selected date and 
            // selected date >= 2023 and
            // migration not done yet

            if (selectedDateYear <= currentPayrollYear)
            {
                // Worked case: current year 2023 and a payment date in payroll year 2023 stop
                // here, so no migration is added.
                return businessOperationTree;
            }

            // Worked case: current year 2022, payment date in payroll year 2023 and no migration
            // recorded yet passes both checks and migrates.
            if (selectedDateYear < 2023 || isMigratingSuperannuationGuarantee2022)
            {
                return businessOperationTree;
            }

            Do2022SuperannuationMigration(businessOperationTree);
            // Queued after the category updates from Do2022SuperannuationMigration, so the
            // company-level migration flag is set only by the same tree that carries those
            // updates.
            businessOperationTree.AddChild(new UpdateCompanyPropertiesMigratingSuperannuationGuarantee2022BusinessOperations(true));
            // ProcessBusinessOperationTree checks this scoped flag to decide whether to commit the
            // migration.
            businessOperationTree.SetScopedValue(ScopedValues.MigratingSuperannuationGuarantee2022, true);

            return businessOperationTree;
        }

        /// <summary>
        /// A missing PayRunParameters throws ArgumentException instead of returning false, so every
        /// call that gets a result gets true.
        /// </summary>
        protected override bool ValidateContainer(IStartPayRunContainer container)
        {
            if (container.PayRunParameters == null)
            {
                throw new ArgumentException("You must provide PayRunParameters to process", nameof(container));
            }

            return true;
        }

        protected override IStartPayRunContainerResult ValidateBusinessOperations(IScopedDictionary context, IStartPayRunContainer container)
        {
            var validator = new PayRunParametersValidator();
            // Wraps the aggregate validation of the pay run parameters in a result and does not
            // add any pay run data to it.
            return new StartPayRunContainerService.StartPayRunContainerResult(validator.ValidateAggregate(context, container.PayRunParameters));
        }

        /// <summary>
        /// Builds the result purely from what is already in the tree and its scope. The first child
        /// must be a RootPayRunOperation, otherwise InvalidOperationException is thrown.
        /// </summary>
        public IStartPayRunContainerResult ProcessBusinessOperationTreeWithoutDbOperations(IStartPayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            var payrunRootNode = businessOperationTree.Children.FirstOrDefault();
            if (payrunRootNode == null)
                throw new InvalidOperationException("RootPayRunOperation is missing.");

            if (payrunRootNode.Item is not RootPayRunOperation)
                throw new InvalidOperationException("RootPayRunOperation is an invalid node.");

            // Stays empty, so the result returned here never carries validation results of its
            // own.
            List<IValidationResult> validationResults = new List<IValidationResult>();

            // Takes the first PayRunOperation result found in the tree, or null when there is
            // none. The parameters below are found the same way.
            var newPayRun = businessOperationTree.Apply(new FindBusinessOperationVisitor<PayRunOperation, IPayRun>(a => a.PayRun), v => v.Results).FirstOrDefault();
            var newPayRunParameters = businessOperationTree.Apply(new FindBusinessOperationVisitor<PayRunParametersOperation, IPayRunParameters>(a => a.PayRunParameters), v => v.Results).FirstOrDefault();

            var newEmployeePayrollDetails = businessOperationTree.Apply(new FindBusinessOperationVisitor<EmployeePayrollDetailOperation, IEmployeePayrollDetailProjection>(a => a.Instance), v => v.Results);

            var referenceDataContainer = ARLiveDynamicType<IPayRunReferenceDataContainer>.NewInstance();

            referenceDataContainer.PayrollSettings = businessOperationTree.GetPayrollSettings();
            // ToDictionary throws if two payroll detail operations share an Id.
            referenceDataContainer.EmployeePayrollDetails = newEmployeePayrollDetails.ToDictionary(a => a.Id, a => a);
            referenceDataContainer.TaxTables = businessOperationTree.GetTaxTables();
            referenceDataContainer.PayrollCategories = businessOperationTree.GetPayrollCategories();
            referenceDataContainer.EmployeePayrollCategoryRegisters = businessOperationTree.GetEmployeePayrollCategoryRegisters();
            referenceDataContainer.UserPreferences = businessOperationTree.GetCurrentUserPreferences();
            referenceDataContainer.EmployeePayrollDetailsEntitlementAccrual = businessOperationTree.GetEmployeePayrollDetailsEntitlementAccrual();
            referenceDataContainer.LinkedPayrollCategoryMap = businessOperationTree.GetLinkedIPayrollCategoryMap();
            referenceDataContainer.IsSuperContributionsCapEnabled = businessOperationTree.GetIsSuperContributionsCapEnabled();

            // HasActivePayRun and the migration flag are always false here;
            // ProcessBusinessOperationTree may set the migration flag to true afterwards.
            return new StartPayRunContainerService.StartPayRunContainerResult(validationResults)
            {
                HasActivePayRun = false,
                PayRun = newPayRun,
                PayRunParameters = newPayRunParameters,
                ReferenceDataContainer = referenceDataContainer,
                MigratingSuperannuationGuaranteeInPayrun = false
            };
        }

        /// <summary>
        /// Builds the result first and only then applies the migration. The reference data
        /// therefore holds the categories as they were loaded, and the loop below overwrites their
        /// calculation bases.
        /// </summary>
        public override IStartPayRunContainerResult ProcessBusinessOperationTree(IStartPayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            var toReturn = ProcessBusinessOperationTreeWithoutDbOperations(container, executionContext, businessOperationTree);

            if (businessOperationTree.GetScopedValue(ScopedValues.MigratingSuperannuationGuarantee2022, default(bool)))
            {

                // Permanently updates the SG to super annuation
                TransformBusinessOperationTree(executionContext, businessOperationTree);

                toReturn.MigratingSuperannuationGuaranteeInPayrun = true;
                // Copies each migrated category's calculation basis onto the matching returned
                // category. Migrated categories whose Id is not in the returned dictionary are
                // skipped.
                businessOperationTree.GetScopedValue<ScopedValues, List<IPayrollCategoryProjection>>(ScopedValues.Migrating2022SuperannuationTrackedSuperCategories, true, null).ForEach(p =>
                {
                    if (toReturn.ReferenceDataContainer.PayrollCategories.ContainsKey(p.Id))
                    {
                        toReturn.ReferenceDataContainer.PayrollCategories[p.Id].CalculationBasis = p.CalculationBasis;
                    }
                });
            }
            return toReturn;

        }

        /// <summary>
        /// Returns an empty result; the populated result comes from ProcessBusinessOperationTree.
        /// </summary>
        protected override IStartPayRunContainerResult MapBusinessEntityToResult(IStartPayRunContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return new StartPayRunContainerService.StartPayRunContainerResult();
        }

        /// <summary>
        /// Asks PayrollUtility to convert the payroll categories against gross wages and two
        /// default super rates. It queues one calculation basis update for each migrated category
        /// and records the migrated list in scope for ProcessBusinessOperationTree.
        /// </summary>
        private void Do2022SuperannuationMigration(Tree<IBusinessOperation> businessOperationTree)
        {
            var payrollCategories = businessOperationTree.GetPayrollCategories().Values.ToList();
            var payrollSettings = businessOperationTree.GetPayrollSettings();
            int grossWagesCategoryId = payrollSettings.DefaultGrossWagesPayrollCategoryId;
            int payrollYearStart = 2022;

            // The primary rate is the default for payroll year 2022 and the secondary rate is the
            // default for the year after, 2023.
            decimal superGuaranteeRatePrimary = VALNEVIK.Huxley.Utilities.PayrollUtility.GetAtoDefaultSuperannuationRateFromYear(payrollYearStart);
            decimal superGuaranteeRateSecondary = VALNEVIK.Huxley.Utilities.PayrollUtility.GetAtoDefaultSuperannuationRateFromYear(payrollYearStart + 1);

            IEnumerable<IPayrollCategoryProjection> migratedPayrollCategories = VALNEVIK.ARLive.PayrollEngine.Utility.PayrollUtility.SuperGuaranteeCalculationBasisMigration(payrollCategories, grossWagesCategoryId, superGuaranteeRatePrimary, superGuaranteeRateSecondary);

            migratedPayrollCategories.ForEach(payrollCategory =>
            {
                // Each update carries only the category Id and its new calculation basis, taken
                // from the migrated projection.
                businessOperationTree.AddChild(new SuperannuationCategoryCalculationBasisUpdateBusinessOperation(payrollCategory.Id, payrollCategory.CalculationBasis.Value));
            });

            // Stored so that ProcessBusinessOperationTree can copy these calculation bases into
            // the returned reference data.
            businessOperationTree.SetScopedValue(ScopedValues.Migrating2022SuperannuationTrackedSuperCategories, migratedPayrollCategories);
        }
    }
}
