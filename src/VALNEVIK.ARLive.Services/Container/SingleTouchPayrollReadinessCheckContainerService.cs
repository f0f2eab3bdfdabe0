/*
 * Runs a Single Touch Payroll readiness check. It gathers company details, contact details,
 * employees, payroll categories, tax tables and a company property from query repositories, packs
 * them into a StpReadinessCheckBusinessOperation, has the payload builder turn that into a
 * payload, and sends it through the readiness check service over HTTP.
 * ProcessBusinessOperationTree does all of this work, and the other container overrides validate
 * nothing and return empty results. Repositories come from settable factory properties that the
 * parameterless constructor fills in; the two-argument constructor leaves them null, so callers
 * using it must set every factory before processing.
 */
namespace VALNEVIK.ARLive.Services.Container
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Huxley.API.ApplicationServices.Container;
    using Huxley.API.ARLive.Projections;
    using Huxley.API.Enums;
    using Huxley.API.Extensions;
    using Huxley.API.Operations;
    using Huxley.API.Projections;
    using Huxley.Utilities.API;
    using Huxley.Utilities.Core;
    using Huxley.Utilities.Http;

    using VALNEVIK.ARLive.API;
    using VALNEVIK.ARLive.API.Container.Services;
    using VALNEVIK.ARLive.BusinessLayer.API.Services;
    using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
    using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
    using VALNEVIK.ARLive.BusinessOperations;
    using VALNEVIK.ARLive.QueryRepository.API.Repositories;
    using VALNEVIK.ARLive.QueryRepository.Repositories;

    /// <summary>
    /// SingleTouchPayrollReadinessCheckContainerService
    /// </summary>
    public class SingleTouchPayrollReadinessCheckContainerService : ContainerService<ISingleTouchPayrollContainer, ISingleTouchPayrollReadinessCheckContainerResult>, ISingleTouchPayrollContainerService
    {
        /// <summary>
        /// _service
        /// </summary>
        private readonly ISingleTouchPayrollReadinessCheckService _service;

        /// <summary>
        /// _payloadBuilder
        /// </summary>
        private readonly IStpReadinessCheckPayloadBuilder _payloadBuilder;

        /// <summary>
        /// Repository factory for <see cref="IPaymentSummaryCompanyContactDetailsQueryRepository"/>.
        /// </summary>
        public Func<IPaymentSummaryCompanyContactDetailsQueryRepository> PaymentSummaryCompanyContactDetailsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="IPaymentSummaryCompanyDetailsQueryRepository"/>.
        /// </summary>
        public Func<IPaymentSummaryCompanyDetailsQueryRepository> PaymentSummaryCompanyDetailsRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="IPayrollSettingsQueryRepository"/>.
        /// </summary>
        public Func<IPayrollSettingsQueryRepository> PayrollSettingsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="IPayrollCategoryQueryRepository"/>.
        /// </summary>
        public Func<IPayrollCategoryQueryRepository> PayrollCategoryQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="IEmployeePayrollDetailQueryRepository"/>.
        /// </summary>
        public Func<IEmployeePayrollDetailQueryRepository> EmployeePayrollDetailQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="ITaxTableQueryRepository"/>.
        /// </summary>
        public Func<ITaxTableQueryRepository> TaxTableQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="IEmployeePayrollCategoryRegisterQueryRepository"/>.
        /// </summary>
        public Func<IEmployeePayrollCategoryRegisterQueryRepository> EmployeePayrollCategoryRegisterQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Repository factory for <see cref="ICompanyPropertyQueryRepository"/>.
        /// </summary>
        public Func<ICompanyPropertyQueryRepository> CompanyPropertyQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTouchPayrollReadinessCheckContainerService"/> class.
        /// </summary>
        public SingleTouchPayrollReadinessCheckContainerService() : this(new SingleTouchPayrollReadinessCheckService(), new StpReadinessCheckPayloadBuilder(new StpPayloadMapper()))
        {
            // Each factory creates a new repository on every call, so each query below gets its
            // own instance rather than sharing one.
            this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory = () => new PaymentSummaryCompanyContactDetailsQueryRepository();
            this.PaymentSummaryCompanyDetailsRepositoryFactory = () => new PaymentSummaryCompanyDetailsRepository();
            this.EmployeePayrollDetailQueryRepositoryFactory = () => new EmployeePayrollDetailQueryRepository();
            this.PayrollSettingsQueryRepositoryFactory = () => new PayrollSettingsQueryRepository();
            this.PayrollCategoryQueryRepositoryFactory = () => new PayrollCategoryQueryRepository();
            this.TaxTableQueryRepositoryFactory = () => new TaxTableQueryRepository();
            this.EmployeePayrollCategoryRegisterQueryRepositoryFactory = () => new EmployeePayrollCategoryRegistersQueryRepository();
            this.CompanyPropertyQueryRepositoryFactory = () => new CompanyPropertyQueryRepository();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTouchPayrollReadinessCheckContainerService"/> class.
        /// </summary>
        /// <param name="service">ISingleTouchPayrollReadinessCheckService</param>
        /// <param name="payloadBuilder">IStpReadinessCheckPayloadBuilder</param>
        public SingleTouchPayrollReadinessCheckContainerService(ISingleTouchPayrollReadinessCheckService service, IStpReadinessCheckPayloadBuilder payloadBuilder)
        {
            // Both dependencies are stored as given without checks; a null here only fails later,
            // when ProcessBusinessOperationTree builds or sends the payload.
            this._service = service;
            this._payloadBuilder = payloadBuilder;
        }

        /// <summary>
        /// ProcessBusinessOperationTree
        /// </summary>
        /// <param name="container">ISingleTouchPayrollContainer</param>
        /// <param name="executionContext">IExecutionContext</param>
        /// <param name="businessOperationTree">Tree&lt;IBusinessOperation&gt;</param>
        /// <returns>ISingleTouchPayrollReadinessCheckContainerResult</returns>
        public override ISingleTouchPayrollReadinessCheckContainerResult ProcessBusinessOperationTree(ISingleTouchPayrollContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Each repository is created here, just before its single query.
            var paymentSummaryCompanyDetailsRepository = this.PaymentSummaryCompanyDetailsRepositoryFactory();
            var paymentSummaryCompanyContactDetailsRepository = this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory();

            var companyDetailsProjection = paymentSummaryCompanyDetailsRepository.GetCompanyDetailsProjection(executionContext);
            var companyContactDetailsProjection = paymentSummaryCompanyContactDetailsRepository.GetCompanyContactDetailsProjection(executionContext);

            // Which employees are loaded depends on the container's Phase 2 transition flag and
            // its employee id filter; see GetEmployeePayrollDetails.
            var employeePayrollDetails = this.GetEmployeePayrollDetails(container, executionContext);
            // The categories are those used in employee registers, plus any ids the container's
            // filter asks for explicitly.
            var payrollCategories = this.GetFilteredPayrollCategories(container, executionContext);

            // Every tax table is loaded, with no filtering by employee or category.
            var taxTables = this.TaxTableQueryRepositoryFactory().GetAll(executionContext);
            // A licence without a data file GUID sends Guid.Empty instead of failing.
            var guid = executionContext.Licence.DataFileGuid.GetValueOrDefault(Guid.Empty);

            // The property is requested by the StpPhase2Parameters enum description, and the
            // matching entry is then picked from Values by the same name; if no entry exists,
            // FirstOrDefault gives null.
            var stpPhase2Property = this.CompanyPropertyQueryRepositoryFactory().GetCompanyPropertyByName(executionContext, new[] { KnownCompanyProperty.StpPhase2Parameters.GetEnumDescription() }).Values.FirstOrDefault(p => p.Name == KnownCompanyProperty.StpPhase2Parameters.GetEnumDescription());

            // IsStpPhase2 is true only when the stored value is exactly the string "True", because
            // the comparison is case-sensitive; a missing property, "true" or any other value
            // gives false.
            var businessOp = new StpReadinessCheckBusinessOperation(employeePayrollDetails, companyDetailsProjection, companyContactDetailsProjection, null, payrollCategories, taxTables, guid)
                             {
                                 IsOnlineProduct = executionContext.IsCloudCompanyFile,
                                 Version = executionContext.ApplicationVersion.ToString(),
                                 Region = executionContext.Licence.ProductProfile.ComplianceRegion.ToString(),
                                 IsStpPhase2 = stpPhase2Property?.Value == "True",
                                 IsTransitioningToPhase2 = container.IsTransitioningToPhase2
                             };

            // The builder only shapes the operation into a request payload; nothing is sent until
            // the service call below.
            var payload = this._payloadBuilder.Build(businessOp);

            // The timeout and the readiness check endpoint both come from the execution context
            // configuration, not from the container.
            var httpRequestSetting = new HttpRequestSetting(executionContext.Configuration.HttpRequestTimeoutSeconds, executionContext.Configuration.StpReadinessCheckUrl);
            // The result constructor drops every entry whose code is None, so the caller sees only
            // real findings from the remote check.
            return new SingleTouchPayrollReadinessCheckContainerResult(this._service.ExecuteReadinessCheck(httpRequestSetting, payload));
        }

        /// <summary>
        /// Filters the payroll categories.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>IDictionary&lt;System.Int32, IPayrollCategoryProjection&gt;.</returns>
        private IDictionary<int, IPayrollCategoryProjection> GetFilteredPayrollCategories(ISingleTouchPayrollContainer container, IExecutionContext executionContext)
        {
            // These settings supply the default federal wages and hours category ids used in the
            // category query below.
            var payrollSettingsQueryRepository = this.PayrollSettingsQueryRepositoryFactory();
            var payrollSettings = payrollSettingsQueryRepository.GetAll(executionContext);

            var payrollCategoryQueryRepository = this.PayrollCategoryQueryRepositoryFactory();
            // The two default category ids from the settings are passed along with the context.
            var payrollCategories = payrollCategoryQueryRepository.GetAll(executionContext, payrollSettings.DefaultFederalWagesPayrollCategoryId, payrollSettings.DefaultFederalHoursPayrollCategoryId);

            // The base set holds categories referenced by at least one employee payroll category
            // register.
            var activePayrollCategories = this.GetActivePayrollCategories(payrollCategories, executionContext);

            // When the container has no readiness filter, or its category id list is empty, only
            // the register-based categories are returned.
            if (container.SingleTouchPayrollReadinessCheckFilter is not { PayrollCategoryIds: var filter } || !filter.Any())
            {
                return activePayrollCategories;
            }

            // Explicitly requested ids are looked up in the full category set, so a category with
            // no register entries can still be included.
            var filteredPayrollCategories = FilteredPayrollCategories(payrollCategories, filter);

            // This merges the two sets by id, and for an id in both, First keeps the
            // register-based entry; for example, active ids {3, 7} and filter ids {7, 9} give keys
            // 3, 7 and 9, with 7 taken from the active set.
            return activePayrollCategories.Concat(filteredPayrollCategories)
                                          .GroupBy(p => p.Key)
                                          .ToDictionary(g => g.Key, g => g.First().Value);
        }

        /// <summary>
        /// Gets the payroll categories used in employee payroll category registers.
        /// </summary>
        /// <param name="payrollCategories">The payroll categories.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>System.Collections.Generic.IDictionary&lt;int, Huxley.API.Projections.IPayrollCategoryProjection&gt;.</returns>
        private IDictionary<int, IPayrollCategoryProjection> GetActivePayrollCategories(IDictionary<int, IPayrollCategoryProjection> payrollCategories, IExecutionContext executionContext)
        {
            // The register query reads every register, not only those of the employees being
            // checked.
            var employeePayrollCategoryRegisterQueryRepository = this.EmployeePayrollCategoryRegisterQueryRepositoryFactory();
            var employeePayrollCategoryRegistersProjections = employeePayrollCategoryRegisterQueryRepository.GetAll(executionContext);

            // Distinct collapses a category that many employees use into one id, so it is matched
            // once.
            var filter = employeePayrollCategoryRegistersProjections.Select(e => e.PayrollCategoryId).Distinct().ToList();

            return FilteredPayrollCategories(payrollCategories, filter);
        }

        /// <summary>
        /// Filters the payroll categories.
        /// </summary>
        /// <param name="payrollCategories">The payroll categories.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>System.Collections.Generic.IDictionary&lt;int, Huxley.API.Projections.IPayrollCategoryProjection&gt;.</returns>
        private static IDictionary<int, IPayrollCategoryProjection> FilteredPayrollCategories(IDictionary<int, IPayrollCategoryProjection> payrollCategories, IEnumerable<int> filter)
        {
            // Filter ids with no matching category are ignored. Contains scans the filter once per
            // category. The sort by Type then Description happens before the dictionary is built.
            return payrollCategories
                   .Where(pc => filter.Contains(pc.Key))
                   .OrderBy(pc => pc.Value.Type)
                   .ThenBy(pc => pc.Value.Description)
                   .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Gets the employee payroll details.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>IDictionary&lt;System.Int32, IEmployeePayrollDetailProjection&gt;.</returns>
        private IDictionary<int, IEmployeePayrollDetailProjection> GetEmployeePayrollDetails(ISingleTouchPayrollContainer container, IExecutionContext executionContext)
        {
            // One repository instance serves whichever branch is taken below.
            var employeeQueryRepository = this.EmployeePayrollDetailQueryRepositoryFactory();

            // A null transition flag counts as false, so that case falls through to the filter
            // logic.
            if (container.IsTransitioningToPhase2.GetValueOrDefault(false))
            {
                // Payroll settings are read here on their own, separately from the read in
                // GetFilteredPayrollCategories.
                var payrollSettingsQueryRepository = this.PayrollSettingsQueryRepositoryFactory();
                var payrollSettings = payrollSettingsQueryRepository.GetAll(executionContext);

                // While transitioning to Phase 2, every employee for the settings' current payroll
                // year is loaded, and any employee id filter on the container is ignored.
                return employeeQueryRepository.GetAll(executionContext, payrollSettings.CurrentYear);
            }

            // Otherwise, a missing filter or an empty id list loads every employee, and a
            // non-empty list loads only the listed ids.
            return container.SingleTouchPayrollReadinessCheckFilter is not { EmployeeIds: var filter } || !filter.Any()
                       ? employeeQueryRepository.GetAll(executionContext)
                       : employeeQueryRepository.GetByEmployeeIds(executionContext, filter);
        }

        /// <summary>
        /// BuildBusinessOperationTree
        /// </summary>
        /// <param name="businessOperationTree">Tree&lt;IBusinessOperation&gt;</param>
        /// <param name="container">ISingleTouchPayrollContainer</param>
        /// <returns>Tree&lt;IBusinessOperation&gt;</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ISingleTouchPayrollContainer container)
        {
            // The tree is returned unchanged with nothing added, and ProcessBusinessOperationTree
            // never reads it.
            return businessOperationTree;
        }

        /// <summary>
        /// ValidateContainer
        /// </summary>
        /// <param name="container">ISingleTouchPayrollContainer</param>
        /// <returns>bool</returns>
        protected override bool ValidateContainer(ISingleTouchPayrollContainer container)
        {
            // Every container is accepted, including one without a readiness filter or transition
            // flag.
            return true;
        }

        /// <summary>
        /// ValidateBusinessOperations
        /// </summary>
        /// <param name="context">IScopedDictionary</param>
        /// <param name="container">ISingleTouchPayrollContainer</param>
        /// <returns>ISingleTouchPayrollReadinessCheckContainerResult</returns>
        protected override ISingleTouchPayrollReadinessCheckContainerResult ValidateBusinessOperations(IScopedDictionary context, ISingleTouchPayrollContainer container)
        {
            // An empty list gives a result with no validation results, so this step never reports
            // an error.
            return new SingleTouchPayrollReadinessCheckContainerResult(new List<Huxley.API.Core.Validation.IValidationResult>());
        }

        /// <summary>
        /// MapBusinessEntityToResult
        /// </summary>
        /// <param name="container">ISingleTouchPayrollContainer</param>
        /// <param name="entity">IScopedDictionary</param>
        /// <param name="executionContext">IExecutionContext</param>
        /// <returns>ISingleTouchPayrollReadinessCheckContainerResult</returns>
        protected override ISingleTouchPayrollReadinessCheckContainerResult MapBusinessEntityToResult(ISingleTouchPayrollContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // This is the same empty result; the readiness findings come only from
            // ProcessBusinessOperationTree.
            return new SingleTouchPayrollReadinessCheckContainerResult(new List<Huxley.API.Core.Validation.IValidationResult>());
        }
    }
}
