/*
 * Validates a pay run's Single Touch Payroll data against a remote validation endpoint. When the
 * operation tree is initialised, the container's employee payment templates become pay events, and
 * shared lookups such as payroll details and company projections are stored on the tree as scoped
 * values, mostly behind Lazy wrappers. Building the tree adds one child operation per pay event,
 * then a single send operation that gathers those scoped values. Processing reads that send
 * operation back, has the payload builder assemble and enrich the payload, and passes it to the
 * payroll service for validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperationProcessor.Base.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.API.Repositories;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.ARLive.Projections;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.Http;

namespace VALNEVIK.ARLive.Services
{
    public class SingleTouchPayrollDataValidationContainerService : ContainerService<IExecutePayRunContainer, ISingleTouchPayrollDataValidationResponse>, ISingleTouchPayrollValidationContainerService
    {
        /// <summary>
        /// Assembles the pay run payload from the send operation, then enriches that same payload
        /// in place in the order ProcessBusinessOperationTree calls it.
        /// </summary>
        private readonly IPayRunPayloadBuilder _payloadBuilder;

        /// <summary>
        /// Performs the remote data validation call with the finished payload.
        /// </summary>
        private readonly ISingleTouchPayrollService _service;
        /// <summary>
        /// Decides per employee whether qualifying earnings are suppressed. It is called twice:
        /// first for the history query criteria, then for the final decisions.
        /// </summary>
        private readonly IQualifyingEarningsSuppressionDecisionBuilder _suppressionDecisionBuilder;

        /// <summary>
        /// Invoked when the company contact details scoped value is first read. Only the
        /// parameterless constructor assigns it, so callers of the other constructors must set it
        /// before that read.
        /// </summary>
        public Func<IPaymentSummaryCompanyContactDetailsQueryRepository> PaymentSummaryCompanyContactDetailsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Invoked when the company details scoped value is first read. As with the contact details
        /// factory, only the parameterless constructor assigns it.
        /// </summary>
        public Func<IPaymentSummaryCompanyDetailsQueryRepository> PaymentSummaryCompanyDetailsRepositoryFactory { get; set; }

        /// <summary>
        /// Creates the repository for historical qualifying earnings. Every constructor gives it a
        /// default, and it is invoked only when the suppression criteria ask for a query.
        /// </summary>
        public Func<IEmployeePayEventQueryRepository> EmployeePayEventQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Uses a suppression builder whose only rule is the under-18 rule.
        /// </summary>
        public SingleTouchPayrollDataValidationContainerService(ISingleTouchPayrollService service, IPayRunPayloadBuilder payloadBuilder)
            : this(service, payloadBuilder, new QualifyingEarningsSuppressionDecisionBuilder(new Under18QualifyingEarningsSuppressionRule()))
        {
        }

        public SingleTouchPayrollDataValidationContainerService(ISingleTouchPayrollService service, IPayRunPayloadBuilder payloadBuilder, IQualifyingEarningsSuppressionDecisionBuilder suppressionDecisionBuilder)
        {
            _service = service;
            _payloadBuilder = payloadBuilder;
            _suppressionDecisionBuilder = suppressionDecisionBuilder;
            EmployeePayEventQueryRepositoryFactory = () => new EmployeePayEventQueryRepository();
        }

        /// <summary>
        /// Wires the concrete service, a payload builder using the STP mapper, and all three
        /// repository factories.
        /// </summary>
        public SingleTouchPayrollDataValidationContainerService()
            : this(new SingleTouchPayrollService(), new PayRunPayloadBuilder(new StpPayloadMapper()))
        {
            PaymentSummaryCompanyContactDetailsQueryRepositoryFactory = () => new PaymentSummaryCompanyContactDetailsQueryRepository();
            PaymentSummaryCompanyDetailsRepositoryFactory = () => new PaymentSummaryCompanyDetailsRepository();
            EmployeePayEventQueryRepositoryFactory = () => new EmployeePayEventQueryRepository();
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IExecutePayRunContainer container)
        {
            // The default payroll tree is keyed to the pay run's payment date, which the payroll
            // detail query below also uses.
            Tree<IBusinessOperation> operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext, container.PayRun.PaymentDate);
            // Pay events are built eagerly and stored as a plain list, so
            // BuildBusinessOperationTree can iterate them straight away.
            List<IEmployeePayEvent> payEvents = ConvertPaymentTemplateToPayEvent(operationTree, container);

            operationTree.SetScopedValue(ScopedValues.EmployeePayEvents, payEvents);
            // Each Lazy defers its query until an operation first reads the value, so projections
            // nothing reads are never fetched. The closures capture the context and container, and
            // the factory properties are read only at that moment, not when this method runs.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailProjections, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => new EmployeePayrollDetailQueryRepository().GetAll(executionContext, container.PayRun.PaymentDate)));
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails, new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));
            operationTree.SetScopedValue(ScopedValues.PaymentSummaryCompanyDetailsProjection, new Lazy<IPaymentSummaryCompanyDetailsProjection>(() => PaymentSummaryCompanyDetailsRepositoryFactory.Invoke().GetCompanyDetailsProjection(executionContext)));
            operationTree.SetScopedValue(ScopedValues.PaymentSummaryCompanyContactDetailsProjection, new Lazy<IPaymentSummaryCompanyContactDetailsProjection>(() => PaymentSummaryCompanyContactDetailsQueryRepositoryFactory.Invoke().GetCompanyContactDetailsProjection(executionContext)));
            // Loads only the company property matching the super contributions cap name; the flag
            // itself is resolved separately from the execution context.
            operationTree.SetScopedValue(ScopedValues.CompanyPropertyProjections, new Lazy<IDictionary<int, ICompanyPropertyProjection>>(() => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, KnownCompanyProperty.IsSuperContributionsCapEnabled.GetEnumDescription())));
            operationTree.SetScopedValue(ScopedValues.IsSuperContributionsCapEnabled, new Lazy<bool>(() => executionContext.GetIsSuperContributionsCapEnabled()));

            return operationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IExecutePayRunContainer container)
        {
            IExecutionContext executionContext = businessOperationTree.GetExecutionContext();
            var payEvents = businessOperationTree.GetEmployeePayEvents();

            // Each event is cloned so its child operation gets its own copy, stamped with the
            // services' current time and the container's user; the scoped list keeps the unstamped
            // originals.
            foreach (var employeePayEvent in payEvents)
            {
                var clonedPayEvent = CloneFactory.Copy<IEmployeePayEvent, IEmployeePayEvent, IEmployeePayEvent>(employeePayEvent);

                clonedPayEvent.ProcessDate = DateUtility.NowForServices();
                clonedPayEvent.ProcessUser = container.UserId.ToString();
                clonedPayEvent.IsAdjustment = employeePayEvent.IsAdjustment;

                businessOperationTree.AddChild(new EmployeePayEventBusinessOperation(clonedPayEvent));
            }

            // Added after every pay event child. It carries the tree's scoped lookups and the
            // original, unstamped pay events, and ProcessBusinessOperationTree later finds it by
            // type. A null user id becomes 0.
            businessOperationTree.AddChild(new SendPayEventBusinessOperation(
                                               businessOperationTree.GetEmployeePayrollDetails(),
                                               businessOperationTree.GetPaymentSummaryCompanyDetailsProjection(),
                                               businessOperationTree.GetPaymentSummaryCompanyContactDetailsProjection(),
                                               businessOperationTree.GetEmployeePayrollCategoryRegisters(),
                                               businessOperationTree.GetPayrollCategories(),
                                               businessOperationTree.GetTaxTables(),
                                               executionContext.Licence.DataFileGuid ?? Guid.Empty)
            {
                PayEvents = payEvents,
                AuthToken = container.AuthToken,
                IsOnlineProduct = executionContext.IsCloudCompanyFile,
                Version = executionContext.ApplicationVersion.ToString(),
                Region = executionContext.Licence.ProductProfile.ComplianceRegion.ToString(),
                UserId = container.UserId ?? 0,
                Username = container.Username,
                IsStpPhase2 = businessOperationTree.GetIsStpPhase2(),
                IsSuperContributionsCapEnabled = businessOperationTree.GetIsSuperContributionsCapEnabled()
            });

            return businessOperationTree;
        }

        /// <summary>
        /// Asks the employee payment event service for one new payment event per template and wraps
        /// each one in a "Created" pay event; an empty template list gives an empty list.
        /// </summary>
        private List<IEmployeePayEvent> ConvertPaymentTemplateToPayEvent(Tree<IBusinessOperation> context, IExecutePayRunContainer container)
        {
            var service = new EmployeePaymentEventService();
            var employeeEvents = new List<IEmployeePayEvent>();
            // Read once, so every pay event from this conversion shares the same creation time.
            var utcTime = DateTime.UtcNow;

            foreach (var employeePaymentTemplate in container.EmployeePaymentTemplates)
            {
                var employeePaymentEvent = service.GetNewItem(context, container.PayRun, employeePaymentTemplate);

                var payEvent = ARLiveDynamicType<IEmployeePayEvent>.NewInstance();
                payEvent.CreationDate = utcTime;
                payEvent.EventType = "Created";
                // A payment event without a UID gives a pay run id of 0.
                payEvent.PayrunId = employeePaymentEvent.UID.GetValueOrDefault();
                payEvent.EmployeePaymentEventId = employeePaymentEvent.Id;
                payEvent.EmployeePaymentEvent = employeePaymentEvent;
                employeeEvents.Add(payEvent);
            }

            return employeeEvents;
        }

        protected override ISingleTouchPayrollDataValidationResponse MapBusinessEntityToResult(IExecutePayRunContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return new SingleTouchPayrollDataValidationResponse();
        }

        protected override ISingleTouchPayrollDataValidationResponse ValidateBusinessOperations(IScopedDictionary context, IExecutePayRunContainer container)
        {
            return new SingleTouchPayrollDataValidationResponse();
        }

        protected override bool ValidateContainer(IExecutePayRunContainer container)
        {
            return true;
        }

        public override ISingleTouchPayrollDataValidationResponse ProcessBusinessOperationTree(IExecutePayRunContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Only direct children are searched, and the first send operation wins. With none, the
            // method returns null instead of a response.
            SendPayEventBusinessOperation sendPayEvent = businessOperationTree.Children.FirstOrDefault(o => o.Item is SendPayEventBusinessOperation)?.Item as SendPayEventBusinessOperation;

            if (sendPayEvent == null)
            {
                return null;
            }

            // Order matters: the payload is built, then current template data and categories are
            // added, then qualifying earnings, which need the suppression map derived from the
            // payload's pay-on date.
            PayRunPayload currentPayRun = _payloadBuilder.BuildPayRunPayload(sendPayEvent);

            // Employer details without an address get an empty address object, so later steps see
            // a non-null address. A null payload skips this and still flows into the builder calls
            // below.
            if (currentPayRun?.EmployerDetails != null && currentPayRun.EmployerDetails.Address == null)
            {
                currentPayRun.EmployerDetails.Address = new StpPayload.Address();
            }

            _payloadBuilder.AddCurrentDataToPayload(currentPayRun, container.EmployeePaymentTemplates, sendPayEvent.PayrollCategories);
            // With no payload there is no pay-on date, so suppression is not evaluated and an
            // empty map is passed on.
            IDictionary<int, QualifyingEarningsSuppression> qualifyingEarningsSuppressionByEmployeeId = currentPayRun == null
                                                                                                               ? new Dictionary<int, QualifyingEarningsSuppression>()
                                                                                                               : BuildQualifyingEarningsSuppressionByEmployeeId(
                                                                                                                   executionContext,
                                                                                                                   sendPayEvent.PayEvents,
                                                                                                                   sendPayEvent.EmployeePayrollDetails,
                                                                                                                   sendPayEvent.PayrollCategories,
                                                                                                                   currentPayRun.PayOnDate);
            _payloadBuilder.AddQualifyingEarnings(currentPayRun, sendPayEvent.PayrollCategories, sendPayEvent.IsSuperContributionsCapEnabled, qualifyingEarningsSuppressionByEmployeeId);

            // Both the timeout and the endpoint come from the execution context's configuration.
            var requestSetting = new HttpRequestSetting(executionContext.Configuration.HttpRequestTimeoutSeconds, executionContext.Configuration.StpDataValidationUrl);

            return new SingleTouchPayrollDataValidationResponse(_service.ExecuteDataValidation(requestSetting, currentPayRun, sendPayEvent.AuthToken, sendPayEvent.CompanyFileId));
        }

        private IDictionary<int, QualifyingEarningsSuppression> BuildQualifyingEarningsSuppressionByEmployeeId(
            IExecutionContext executionContext,
            IList<IEmployeePayEvent> payEvents,
            IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails,
            IDictionary<int, IPayrollCategoryProjection> payrollCategories,
            DateTime paymentDate)
        {
            // The first pass turns the pay events, payroll details and categories into criteria
            // saying whether history is needed and, if so, for which employees, categories and
            // dates.
            HistoricalQualifyingEarningsCriteria historicalQualifyingEarningsCriteria = _suppressionDecisionBuilder.BuildHistoricalQualifyingEarningsCriteria(
                payEvents,
                employeePayrollDetails,
                payrollCategories,
                paymentDate);
            // The repository is created and queried only when the criteria ask for it. The query
            // is limited to employees keyed in the eighteenth-birthday map, the listed payroll
            // categories and the criteria's date range; otherwise the second pass gets an empty
            // sequence.
            IEnumerable<IHistoricalQualifyingEarningsProjection> historicalQualifyingEarningsProjections = historicalQualifyingEarningsCriteria.ShouldQuery
                                                                                                                 ? EmployeePayEventQueryRepositoryFactory.Invoke().GetHistoricalQualifyingEarnings(
                                                                                                                     executionContext,
                                                                                                                     historicalQualifyingEarningsCriteria.EighteenthBirthdayByEmployeeId.Keys,
                                                                                                                     historicalQualifyingEarningsCriteria.PayrollCategoryIds,
                                                                                                                     historicalQualifyingEarningsCriteria.FromDate,
                                                                                                                     historicalQualifyingEarningsCriteria.ToDate)
                                                                                                                 : Enumerable.Empty<IHistoricalQualifyingEarningsProjection>();

            // The second pass reuses the same inputs plus any loaded history and returns decisions
            // keyed by employee id.
            return _suppressionDecisionBuilder.BuildSuppressQualifyingEarningsByEmployeeId(
                payEvents,
                employeePayrollDetails,
                payrollCategories,
                paymentDate,
                historicalQualifyingEarningsProjections);
        }
    }
}
