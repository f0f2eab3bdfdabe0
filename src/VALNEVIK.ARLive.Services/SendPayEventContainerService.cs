/*
 * Sends the pay events of one pay run through a container operation and also answers two status
 * queries against the single touch payroll service. InitializeNewBusinessOperationTree stores data
 * on the operation tree as scoped values: the pay run's employee pay events are loaded at once,
 * while payroll details, company details and settings flags are wrapped in Lazy so they are
 * queried only when first read. BuildBusinessOperationTree reads those values back, so it relies
 * on the initialize step having run on the same tree first. It adds one
 * EmployeePayEventBusinessOperation per pay event and then one SendPayEventBusinessOperation that
 * carries the whole set. Repositories and services are reached only through settable factory
 * properties, which the constructor fills with default implementations.
 */
namespace VALNEVIK.ARLive.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VALNEVIK.Huxley.API.ARLive.Projections;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Extensions;
    using VALNEVIK.Huxley.API.Operations;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.Utilities;
    using VALNEVIK.Huxley.Utilities.API;
    using VALNEVIK.Huxley.Utilities.Core;
    using VALNEVIK.ARLive.API;
    using VALNEVIK.ARLive.API.Container.Services;
    using VALNEVIK.ARLive.API.Log;
    using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
    using VALNEVIK.ARLive.BusinessLayer.API.Services;
    using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
    using VALNEVIK.ARLive.BusinessOperations;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.ARLive.QueryRepository.API.Repositories;
    using VALNEVIK.ARLive.QueryRepository.Repositories;
    using VALNEVIK.ARLive.QueryRepository.Utilities;

    /// <summary>
    /// Each factory property is invoked at the point of use, so every call gets a new repository or
    /// service instance. Replacing a property after construction changes every later use.
    /// </summary>
    public class SendPayEventContainerService : ContainerService<ISendPayEventContainer, ISendPayEventContainerResult>, ISendPayEventContainerService
    {
        /// <summary>
        /// Gets or sets factory method to obtain pay event query repository
        /// </summary>
        public Func<IEmployeePayEventQueryRepository> EmployeePayEventQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets factory method to obtain employee payroll detail query repository
        /// </summary>
        public Func<IEmployeePayrollDetailQueryRepository> EmployeePayrollDetailQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets factory method to obtain company contact details query repository
        /// </summary>
        public Func<IPaymentSummaryCompanyContactDetailsQueryRepository> PaymentSummaryCompanyContactDetailsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets factory method to obtain company details query repository
        /// </summary>
        public Func<IPaymentSummaryCompanyDetailsQueryRepository> PaymentSummaryCompanyDetailsRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets a function that constructs the IPayrollSettingsQueryRepository implementation
        /// </summary>
        public Func<IPayrollSettingsQueryRepository> PayrollSettingsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets a function that constructs the IPayrollCategoryQueryRepository implementation
        /// </summary>
        public Func<IPayrollCategoryQueryRepository> PayrollCategoryQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets factory method to obtain employee payroll category registers query repository
        /// </summary>
        public Func<IEmployeePayrollCategoryRegisterQueryRepository> EmployeePayrollCategoryRegisterQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Used only by GetStpPayRunStatus and GetStpBusinessDetails, and each of those calls
        /// creates its own service instance.
        /// </summary>
        public Func<ISingleTouchPayrollService> SingleTouchPayrollServiceFactory { get; set; }

        /// <summary>
        /// Invoked once per BuildQualifyingEarningsSuppressionByEmployeeId call, so both decision
        /// steps of one build share a single builder.
        /// </summary>
        public Func<IQualifyingEarningsSuppressionDecisionBuilder> QualifyingEarningsSuppressionDecisionBuilderFactory { get; set; }

        /// <summary>
        /// Instantiates a new instance of the <see cref="SendPayEventContainerService"/> class.
        /// </summary>
        public SendPayEventContainerService()
        {
            // Defaults for every factory. They are assigned here rather than injected, so a caller
            // that needs other implementations must overwrite the properties before the container
            // runs.
            this.EmployeePayEventQueryRepositoryFactory = () => new EmployeePayEventQueryRepository();
            this.EmployeePayrollDetailQueryRepositoryFactory = () => new EmployeePayrollDetailQueryRepository();
            this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory = () => new PaymentSummaryCompanyContactDetailsQueryRepository();
            this.PaymentSummaryCompanyDetailsRepositoryFactory = () => new PaymentSummaryCompanyDetailsRepository();
            this.PayrollSettingsQueryRepositoryFactory = () => new PayrollSettingsQueryRepository();
            this.PayrollCategoryQueryRepositoryFactory = () => new PayrollCategoryQueryRepository();
            this.EmployeePayrollCategoryRegisterQueryRepositoryFactory = () => new EmployeePayrollCategoryRegistersQueryRepository();
            this.SingleTouchPayrollServiceFactory = () => new SingleTouchPayrollService();
            // The default builder is given exactly one rule,
            // Under18QualifyingEarningsSuppressionRule, so its suppression decisions come from
            // that rule alone.
            this.QualifyingEarningsSuppressionDecisionBuilderFactory = () => new QualifyingEarningsSuppressionDecisionBuilder(new Under18QualifyingEarningsSuppressionRule());
        }

        /// <summary>
        /// Initializes the new business operation tree
        /// </summary>
        /// <param name="executionContext">an execution context</param>
        /// <param name="container">a send PAY event container</param>
        /// <returns></returns>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ISendPayEventContainer container)
        {
            // The base tree comes first, then the default payroll operation tree is layered on top
            // using the payment date. The result is reassigned because the extension returns the
            // tree to keep working with.
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext, container.PaymentDate);

            // Pay event
            var employeePayEvents = this.EmployeePayEventQueryRepositoryFactory().GetPayEventsByPayrunId(executionContext, container.PayrunId).ToList();
            // ToList runs the pay event query once, here and eagerly. Every later
            // GetEmployeePayEvents call therefore sees the same list, unlike the Lazy values
            // below, which hit their repositories only on first access.
            operationTree.SetScopedValue(ScopedValues.EmployeePayEvents, employeePayEvents);

            // Holds the query for all employee payroll details as of the payment date. Being Lazy,
            // it costs nothing if no operation reads it.
            operationTree.SetScopedValue(
                ScopedValues.EmployeePayrollDetailCollectionFactory,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(
                    () => this.EmployeePayrollDetailQueryRepositoryFactory().GetAll(executionContext, container.PaymentDate)));
            // The lambda captures the local operationTree variable and reads it only when the Lazy
            // is first evaluated. It then rekeys the details with ToDictionaryAsEmployeeId, and
            // BuildBusinessOperationTree reads the result as an int-keyed dictionary.
            operationTree.SetScopedValue(
                ScopedValues.EmployeePayrollDetails,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(
                    () => operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            // Company details are fetched lazily, at most once per tree, when the send operation
            // or another reader first asks for them.
            operationTree.SetScopedValue(
                ScopedValues.PaymentSummaryCompanyDetailsProjection,
                new Lazy<IPaymentSummaryCompanyDetailsProjection>(
                    () => this.PaymentSummaryCompanyDetailsRepositoryFactory().GetCompanyDetailsProjection(executionContext)));

            // Company contact details follow the same lazy, fetch-once pattern as the company
            // details above.
            operationTree.SetScopedValue(
                ScopedValues.PaymentSummaryCompanyContactDetailsProjection,
                new Lazy<IPaymentSummaryCompanyContactDetailsProjection>(
                    () => this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory().GetCompanyContactDetailsProjection(executionContext)));

            // Company properties
            operationTree.SetScopedValue(
                ScopedValues.CompanyPropertyCollection,
                new Lazy<IDictionary<int, ICompanyPropertyProjection>>(
                    () => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, new[] { KnownCompanyProperty.OtherPrioritySuperContributions.GetEnumDescription() })));

            // The super contributions cap flag comes from the execution context and is evaluated
            // only on first read. The send operation reads it in BuildBusinessOperationTree.
            operationTree.SetScopedValue(ScopedValues.IsSuperContributionsCapEnabled, new Lazy<bool>(() => executionContext.GetIsSuperContributionsCapEnabled()));

            // The returned tree is the one BuildBusinessOperationTree later receives and reads
            // these scoped values from.
            return operationTree;
        }

        /// <summary>
        /// Builds the business operation tree to drive validation and mapping of the container to the BOs
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree to build upon and return</param>
        /// <param name="container">The container service to base the tree operation building on</param>
        /// <returns>The business operation tree that will specify the logic to execute</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ISendPayEventContainer container)
        {
            // Both values come from the scope filled in InitializeNewBusinessOperationTree. The
            // pay events are the eagerly loaded list, not a fresh query.
            var executionContext = businessOperationTree.GetExecutionContext();
            var payEvents = businessOperationTree.GetEmployeePayEvents();

            // Suppression decisions are computed once for the whole pay run before the loop,
            // because they are needed only by the single send operation added after it.
            var qualifyingEarningsSuppressionByEmployeeId = this.BuildQualifyingEarningsSuppressionByEmployeeId(
                executionContext,
                payEvents,
                businessOperationTree.GetEmployeePayrollDetails(),
                businessOperationTree.GetPayrollCategories(),
                container.PaymentDate);

            // One child operation per pay event. An empty pay run adds no children here but still
            // adds the send operation below.
            foreach (var payEvent in payEvents)
            {
                // The stamping below is applied to the result of Copy rather than to payEvent. The
                // payEvents list that is later handed to the send operation is never assigned to
                // in this method.
                var clonedPayEvent = payEvent.Copy();
                clonedPayEvent.ProcessDate = DateUtility.NowForServices();
                // GetValueOrDefault turns a missing UserId into its type's default value, which is
                // then stored as text.
                clonedPayEvent.ProcessUser = container.UserId.GetValueOrDefault().ToString();

                // BUG190731-663783: StpData.Versions are created and updated using the given IsAdjustment value, which will be false for container payevents, so we need to update it using the original value.
                clonedPayEvent.IsAdjustment = payEvent.IsAdjustment;

                // Each clone is wrapped in its own business operation and added before the send
                // operation, so the per-event children come first in the tree.
                businessOperationTree.AddChild(new EmployeePayEventBusinessOperation(clonedPayEvent));
            }

            // The send operation gets the full data set from scope plus settings from
            // configuration and the container. A null DataFileGuid is passed as Guid.Empty. The
            // two dictionaries split each suppression decision: every employee in the map gets a
            // SuppressCurrentPay flag, but only those with an EligibleYtdAmount appear in the
            // year-to-date map. For example, entries {5: (true, 1200), 7: (false, none)} give
            // Suppress {5: true, 7: false} and EligibleYtd {5: 1200}.
            businessOperationTree.AddChild(
                new SendPayEventBusinessOperation(
                    businessOperationTree.GetEmployeePayrollDetails(),
                    businessOperationTree.GetPaymentSummaryCompanyDetailsProjection(),
                    businessOperationTree.GetPaymentSummaryCompanyContactDetailsProjection(),
                    businessOperationTree.GetEmployeePayrollCategoryRegisters(),
                    businessOperationTree.GetPayrollCategories(),
                    businessOperationTree.GetTaxTables(),
                    executionContext.Licence.DataFileGuid ?? Guid.Empty)
                {
                    PayEvents = payEvents,
                    PayEventUrl = executionContext.Configuration.PayEventUrl,
                    TimeoutSeconds = executionContext.Configuration.HttpRequestTimeoutSeconds,
                    AuthToken = container.AuthToken,
                    IsOnlineProduct = executionContext.IsCloudCompanyFile,
                    Version = executionContext.ApplicationVersion.ToString(),
                    Region = executionContext.Licence.ProductProfile.ComplianceRegion.ToString(),
                    UserId = container.UserId.GetValueOrDefault(),
                    Username = container.Username,
                    IsStpPhase2 = businessOperationTree.GetIsStpPhase2(),
                    IsSuperContributionsCapEnabled = businessOperationTree.GetIsSuperContributionsCapEnabled(),
                    SuppressQualifyingEarningsByEmployeeId = qualifyingEarningsSuppressionByEmployeeId.ToDictionary(item => item.Key, item => item.Value.SuppressCurrentPay),
                    EligibleQualifyingEarningsYtdByEmployeeId = qualifyingEarningsSuppressionByEmployeeId.Where(item => item.Value.EligibleYtdAmount.HasValue).ToDictionary(item => item.Key, item => item.Value.EligibleYtdAmount.Value),
                });

            // Returns the same tree instance it was given, now with the per-event children and the
            // send operation added.
            return businessOperationTree;
        }

        /// <summary>
        /// Makes a two-step decision with one builder. The first step inspects the pay events,
        /// payroll details and categories to decide whether historical earnings are needed and for
        /// which employees, categories and date range. The second step combines the same inputs
        /// with that history to produce a per-employee decision.
        /// </summary>
        private IDictionary<int, QualifyingEarningsSuppression> BuildQualifyingEarningsSuppressionByEmployeeId(
            IExecutionContext executionContext,
            IList<IEmployeePayEvent> payEvents,
            IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails,
            IDictionary<int, IPayrollCategoryProjection> payrollCategories,
            DateTime paymentDate)
        {
            // The same builder instance is used for both steps, so whatever it carries between the
            // two calls stays consistent.
            var decisionBuilder = this.QualifyingEarningsSuppressionDecisionBuilderFactory();
            var historicalCriteria = decisionBuilder.BuildHistoricalQualifyingEarningsCriteria(
                payEvents,
                employeePayrollDetails,
                payrollCategories,
                paymentDate);
            // The repository is queried only when the criteria ask for it. The employee ids
            // queried are the keys of EighteenthBirthdayByEmployeeId, and the range is FromDate to
            // ToDate. Otherwise an empty sequence is used, so the second step still runs with no
            // history instead of being skipped.
            var historicalQualifyingEarnings = historicalCriteria.ShouldQuery
                ? this.EmployeePayEventQueryRepositoryFactory().GetHistoricalQualifyingEarnings(
                    executionContext,
                    historicalCriteria.EighteenthBirthdayByEmployeeId.Keys,
                    historicalCriteria.PayrollCategoryIds,
                    historicalCriteria.FromDate,
                    historicalCriteria.ToDate)
                : Enumerable.Empty<IHistoricalQualifyingEarningsProjection>();

            // The returned dictionary is keyed by employee id and feeds both suppression maps on
            // the send operation.
            return decisionBuilder.BuildSuppressQualifyingEarningsByEmployeeId(
                payEvents,
                employeePayrollDetails,
                payrollCategories,
                paymentDate,
                historicalQualifyingEarnings);
        }

        /// <summary>
        /// Keeps every visitor from the base class and appends SendPayEventOperationVisitor last.
        /// Each entry is a factory, so a new visitor instance is created every time the function is
        /// invoked.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Add Visitors
            visitors.Add(
                () => new SendPayEventOperationVisitor());

            return visitors;
        }

        /// <summary>
        /// Adds nothing of its own. The database operation tree is visited with exactly the base
        /// class's visitors.
        /// </summary>
        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(IExecutionContext executionContext, IScopedDictionary scope, Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            return base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);
        }

        /// <summary>
        /// Determines if the container is valid
        /// </summary>
        /// <param name="container"></param>
        /// <returns>The container is valid when true</returns>
        protected override bool ValidateContainer(ISendPayEventContainer container)
        {
            // Accepts every container without looking at it, so no container-level check stops the
            // operation tree from being built.
            return true;
        }

        /// <summary>
        /// Validates the operations contained within the tree
        /// </summary>
        /// <param name="context">The scope context to validate within</param>
        /// <param name="container"></param>
        /// <returns>The response from the container validation</returns>
        protected override ISendPayEventContainerResult ValidateBusinessOperations(IScopedDictionary context, ISendPayEventContainer container)
        {
            // Returns a result built from an empty validation list, so no validation messages come
            // from this step.
            return new SendPayEventContainerResult(new List<Huxley.API.Core.Validation.IValidationResult>());
        }

        /// <summary>
        /// Maps a business entity to the result of the container
        /// </summary>
        /// <param name="container">The container used for the operation</param>
        /// <param name="context">The scope context containing all resulting operations</param>
        /// <param name="executionContext">execution context.</param>
        /// <returns>The business entity contained within the container result</returns>
        protected override ISendPayEventContainerResult MapBusinessEntityToResult(ISendPayEventContainer container, IScopedDictionary context, IExecutionContext executionContext)
        {
            // The result carries no data mapped from the scope. Callers get only a new, empty
            // SendPayEventContainerResult.
            return new SendPayEventContainerResult();
        }

        /// <summary>
        /// Looks up the pay event by its employee payment event id. If none is found, the
        /// null-conditional passes a null pay run id to the status call instead of throwing here.
        /// The status is wrapped in a new dynamic IEmployeePaymentStatus instance.
        /// </summary>
        public IEmployeePaymentStatus GetStpPayRunStatus(IExecutionContext executionContext, string authToken, int paymentEventId)
        {
            var paymentEvent = this.EmployeePayEventQueryRepositoryFactory().GetPayEventByEmployeePaymentEventId(executionContext, paymentEventId);
            var payRunStatus = this.SingleTouchPayrollServiceFactory().GetStpPayRunStatus(executionContext.Configuration.StpPayEventStatusUrl, authToken, executionContext.Configuration.HttpRequestTimeoutSeconds, executionContext.Licence.DataFileGuid, paymentEvent?.PayrunId);
            var employeePaymentStatus = ARLiveDynamicType<IEmployeePaymentStatus>.NewInstance();
            employeePaymentStatus.StpPayRunStatus = payRunStatus;
            return employeePaymentStatus;
        }

        /// <summary>
        /// Makes a single service call using the status URL, timeout and data file guid from the
        /// execution context. Only IsStpPreviousBmsIdReady is set on the returned business details.
        /// </summary>
        public IStpBusinessDetails GetStpBusinessDetails(IExecutionContext executionContext, string authToken)
        {
            var stpBusinessDetails = ARLiveDynamicType<IStpBusinessDetails>.NewInstance();
            stpBusinessDetails.IsStpPreviousBmsIdReady = this.SingleTouchPayrollServiceFactory().GetIsStpPreviousBmsIdReady(executionContext.Configuration.StpPayEventStatusUrl, authToken, executionContext.Configuration.HttpRequestTimeoutSeconds, executionContext.Licence.DataFileGuid);
            return stpBusinessDetails;
        }
    }
}
