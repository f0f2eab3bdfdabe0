/*
 * Runs a pay run as a container service. It checks the container, validates every payment
 * template, turns the templates into employee payment events and stores them in the operation
 * tree's scoped dictionary. It then builds business operations from those events and summarises
 * the created business events by payment method. The tree is seeded with Lazy lookups (jobs,
 * payroll details, sequence numbers, profit splits, licence and others), so each query runs only
 * when a later step first reads it. Stored events are shared through one fixed key; any reader
 * that runs before they are saved gets an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen.Persistence;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.Services.Extensions;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.ARLive.Services
{
    public class ExecutePayRunContainerService : ContainerService<IExecutePayRunContainer, IExecutePayRunContainerResult>,
        IExecutePayRunContainerService
    {
        /// <summary>
        /// Scoped-dictionary key shared by SaveEmployeePaymentEvents and LoadEmployeePaymentEvents;
        /// both must use the same key or the stored events are lost to later steps.
        /// </summary>
        private const string EventsFromTemplate = "EventsFromTemplate";

        /// <summary>
        /// Starts from the base tree, adds the payroll defaults for the pay run's payment date,
        /// then registers scoped values. Each value is wrapped in Lazy, so its repository call or
        /// container read happens on first access, not here.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IExecutePayRunContainer container)
        {
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext, container.PayRun.PaymentDate);

            // Job IDs come from the job allocations on the templates' financial lines; GetJobIds
            // does not remove duplicates before they reach the repository.
            operationTree.SetScopedValue(ScopedValues.JobById,
                new Lazy<IDictionary<int, IJobProjection>>(() => new JobQueryRepository().GetByIdsWithParents(executionContext,
                    GetJobIds(container.EmployeePaymentTemplates))));

            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsForPayRun,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => new EmployeePayrollDetailQueryRepository()
                    .GetAll(executionContext, container.PayRun.PaymentDate)));

            // Makes no query of its own: when first read, it takes the payroll details from the
            // tree and re-keys them by employee ID.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailByEmployeeId,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            // GetAccountIds reads the events saved under EventsFromTemplate. This lookup and the
            // allocation lookup below must not be read before those events are saved, or they are
            // queried with an empty account list.
            operationTree.SetScopedValue(ScopedValues.AccountSequenceNumbers,
                new Lazy<IDictionary<int, ISequenceNumberProjection>>(() => new SequenceNumberQueryRepository()
                    .GetAccountIdentifierSequenceNumbersByAccountIds(executionContext, GetAccountIds(operationTree))));

            operationTree.SetScopedValue(ScopedValues.AccountSequenceNumberAllocation,
                new Lazy<IDictionary<int, IAccountIdentifierSequenceNumberAllocationProjection>>(() =>
                    new SequenceNumberQueryRepository().GetAllocatedSequenceNumbersByAccountIds(executionContext,
                        GetAccountIds(operationTree))));

            // These flags and the pay run ID are copied from the container only when first read,
            // matching the Lazy shape of the other scoped values.
            operationTree.SetScopedValue(ScopedValues.PayrunId, new Lazy<Guid>(() => container.PayrunId));
            operationTree.SetScopedValue(ScopedValues.AdjustmentPayrun, new Lazy<bool>(() => container.IsAdjustment));
            operationTree.SetScopedValue(ScopedValues.IsStpRegistered, new Lazy<bool>(() => container.IsStpRegistered));

            operationTree.SetScopedValue(ScopedValues.AdjustmentEvents,
                new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository()
                    .GetAdjustmentEventByBusinessEventDate(executionContext, container.PayRun.PaymentDate)));

            operationTree.SetScopedValue(ScopedValues.ProfitAndLossPreviousYearJournalEvents,
                new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository()
                    .GetProfitAndLossJournalTransactionByDate(executionContext, container.PayRun.PaymentDate)));

            operationTree.SetScopedValue(ScopedValues.ProfitSplits, 
                new Lazy<IDictionary<int, IProfitSplit>>(() => new ProfitSplitQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.StartOfPayYearCompanyTaxStatus,
                new Lazy<IDictionary<int, ICompanyPropertyProjection>>(() => new CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, KnownCompanyProperty.CompanyTaxStatusAtStartOfPayYear.GetEnumDescription())));

            operationTree.SetScopedValue(ScopedValues.Licence, new Lazy<ILicenceProjection>(() => new LicenceQueryRepository().GetLicence(executionContext)));

            operationTree.SetScopedValue(ScopedValues.IsAutoSendingZeroPayRun, new Lazy<bool>(() => container.IsAutoSendingZeroPayRun));

            // When this value is first read, ToDictionary throws if two templates share the same
            // EmployeeId.
            operationTree.SetScopedValue(ScopedValues.BaseNormalGrossPayByEmployeeIdDictionary, new Lazy<IDictionary<int, decimal?>>(() => container.EmployeePaymentTemplates.ToDictionary(template => template.EmployeeId, template => template.FinalPayNormalGrossPay)));
            
            return operationTree;
        }

        /// <summary>
        /// Works without any container. It builds a fresh tree from a root operation with the
        /// default and payroll defaults, lets EmployeePayrollDetailsService add the categories to
        /// that tree, and passes the result to the base transformation.
        /// </summary>
        public void AddPayrollCategories(IExecutionContext executionContext, int employeePayrollDetailId, int[] payrollCategoryIds)
        {
            var operationsTree = new Tree<IBusinessOperation>(new RootBusinessOperation())
                .InitializeDefaultOperationTree(executionContext)
                .InitializeDefaultPayrollOperationTree(executionContext);
            
            operationsTree = new EmployeePayrollDetailsService().AddPayrollCategories(operationsTree, employeePayrollDetailId, payrollCategoryIds);

            TransformBusinessOperationTree(executionContext, operationsTree);
        }

        /// <summary>
        /// Produces one event per template, in template order, with every event built against the
        /// container's single PayRun.
        /// </summary>
        private static List<ISAPIEmployeePaymentEvent> ConvertTemplatesToEvents(Tree<IBusinessOperation> context,
            IExecutePayRunContainer container)
        {
            var employeePaymentEventService = new EmployeePaymentEventService();

            return
                container.EmployeePaymentTemplates.Select(
                    employeePaymentTemplate =>
                        employeePaymentEventService.GetNewItem(context,
                            container.PayRun,
                            employeePaymentTemplate)).ToList();
        }

        /// <summary>
        /// Flattens templates to financial lines and then to their job allocations. For example,
        /// two templates that each have one financial line allocated to jobs 5 and 7 give [5, 7, 5,
        /// 7]. An empty template list returns an empty array early.
        /// </summary>
        private static int[] GetJobIds(IEnumerable<IEmployeePaymentTemplate> employeePaymentTemplates)
        {
            var employeePaymentTemplateArray = employeePaymentTemplates.ToArray();

            if (employeePaymentTemplateArray.IsEmpty())
            {
                return new int[0];
            }

            return employeePaymentTemplateArray
                .SelectMany(employeePaymentTemplate => employeePaymentTemplate.Lines.OfType<IEmployeePaymentTemplateFinancialLine>(),
                    (employeePaymentTemplate, line) => new { employeePaymentTemplate, line })
                .SelectMany(a => a.line.JobAllocationList, (a, job) => job.JobId)
                .ToArray();
        }

        /// <summary>
        /// Takes the stored events, drops those without an AccountId and removes duplicates. For
        /// example, accounts 10, null, 10 and 12 give [10, 12]. With no stored events the result is
        /// an empty array.
        /// </summary>
        private static int[] GetAccountIds(IScopedDictionary context)
        {
            return
                LoadEmployeePaymentEvents(context)
                    .Select(employeePaymentEvent => new {employeePaymentEvent, accountId = employeePaymentEvent.AccountId})
                    .Where(a => a.accountId.HasValue)
                    .Select(a => a.accountId.Value)
                    .Distinct()
                    .ToArray();
        }

        /// <summary>
        /// A missing or null stored value becomes an empty sequence, so callers never have to check
        /// for null.
        /// </summary>
        private static IEnumerable<ISAPIEmployeePaymentEvent> LoadEmployeePaymentEvents(IScopedDictionary context)
        {
            return context.GetScopedValue(EventsFromTemplate, true,
                (IEnumerable<ISAPIEmployeePaymentEvent>) null) ?? Enumerable.Empty<ISAPIEmployeePaymentEvent>();
        }

        /// <summary>
        ///     Stores the events in the shared, scoped dictionary so that later stages can load them from the context.
        /// </summary>
        private static void SaveEmployeePaymentEvents(IScopedDictionary context,
            IEnumerable<ISAPIEmployeePaymentEvent> employeePaymentEvents)
        {
            // The sequence is stored as passed, with no copy, and is enumerated again on each
            // later load.
            context.SetScopedValue(EventsFromTemplate, employeePaymentEvents);
        }

        /// <summary>
        /// Reads the events that ValidateBusinessOperations saved and materialises them once. It
        /// then lets EmployeePaymentEventService build the payment operations using the container's
        /// payment frequency and multiple-employees flag.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            IExecutePayRunContainer container)
        {
            var employeePaymentEvents = LoadEmployeePaymentEvents(businessOperationTree).ToList();

            var employeePaymentEventService = new EmployeePaymentEventService();

            businessOperationTree = employeePaymentEventService.ProcessEmployeePayments(businessOperationTree,
                employeePaymentEvents,
                container.PaymentFrequency,
                container.MultipleEmployees);

            return businessOperationTree;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var businessVisitors = base.BusinessOperationTreeVisitors();

            // Visitors are registered as factories, so each run creates a new
            // AccountIdentifierSequenceVisitor; it is appended after every base visitor.
            businessVisitors.Add(() => new AccountIdentifierSequenceVisitor());

            return businessVisitors;
        }

        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(IExecutionContext executionContext,
            IScopedDictionary scope,
            Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            var databaseVisitors = base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);

            // These database visitors run after the base ones, in the order they are added here.
            databaseVisitors.Add(() => new EmployeePayEventDatabaseOperationVisitor());

            // Payroll settings and category registers are read from the scope only when the
            // factory is called, not when it is registered.
            databaseVisitors.Add(
                () =>
                    new InjectNewEmployeePayrollCategoryRegisterUpdateActivityVisitor(scope.GetPayrollSettings(),
                        scope.GetEmployeePayrollCategoryRegisters()));

            databaseVisitors.Add(() => new RemoveExistingEmployeePayrollDetailLineVisitor(executionContext));

            return databaseVisitors;
        }

        /// <summary>
        /// Throws ArgumentException if PayRun or EmployeePaymentTemplates is null, and otherwise
        /// returns true. An empty template list passes.
        /// </summary>
        protected override bool ValidateContainer(IExecutePayRunContainer container)
        {
            if (container.PayRun == null)
            {
                throw new ArgumentException("You must specify the PayRun to process", nameof(container));
            }

            if (container.EmployeePaymentTemplates == null)
            {
                throw new ArgumentException("You must specify the EmployeePaymentTemplates to process", nameof(container));
            }

            return true;
        }

        protected override IExecutePayRunContainerResult ValidateBusinessOperations(IScopedDictionary context,
            IExecutePayRunContainer container)
        {
            var validationResults = new List<IValidationResult>();

            var employeePaymentEventValidator = new EmployeePaymentEventValidator();
            var employeePaymentTemplateValidator = new EmployeePaymentTemplateValidator();

            // Templates are validated before any event is created, so a bad template never reaches
            // event conversion.
            container.EmployeePaymentTemplates.ForEach(
                employeePaymentTemplate =>
                    validationResults.AddRange(employeePaymentTemplateValidator.ValidateAggregate(context,
                        employeePaymentTemplate)));

            // Only errors whose code is not NoValidationError stop here; warnings fall through. On
            // this early return no events are saved, so later loads of EventsFromTemplate find
            // nothing.
            if (validationResults.Any(a => a.Severity == Severity.Error && a.Code != ValidationResultCode.NoValidationError))
            {
                return new ExecutePayRunContainerResult(validationResults);
            }

            // The scoped context must actually be a Tree<IBusinessOperation>, because event
            // creation needs the tree; any other implementation makes this cast throw.
            var employeePaymentEvents = ConvertTemplatesToEvents((Tree<IBusinessOperation>) context,
                container);

            // Saved before event validation so the stored events are available to every later
            // step, including the Lazy account lookups, whatever the event validation finds.
            SaveEmployeePaymentEvents(context, employeePaymentEvents);

            employeePaymentEvents.ForEach(
            employeePaymentEvent =>
            validationResults.AddRange(employeePaymentEventValidator.ValidateAggregate(context,
                employeePaymentEvent)));

            // The result carries the template warnings together with every event validation
            // result; this method does not decide whether event errors stop the run.
            return new ExecutePayRunContainerResult(validationResults);
        }

        protected override IExecutePayRunContainerResult MapBusinessEntityToResult(IExecutePayRunContainer container,
            IScopedDictionary context,
            IExecutionContext executionContext)
        {
            // The factory's entity name picks out the BusinessEventEntity instances created in
            // this context.
            var entityFactory = new BusinessEventEntityFactory();

            // Groups the created business events by employee payment method and gives one summary
            // row per group. For example, three events with amounts 100, 50 and null under one
            // method give TotalCount 3 and TotalAmount 150.
            var summary =
                context.GetBusinessEntities<BusinessEventEntity>(entityFactory.ForEntityName)
                    .GroupBy(entity => entity.EmployeePaymentMethod)
                    .Select(aggregate =>
                    {
                        var item = ARLiveDynamicType<IPayRunSummaryProjection>.NewInstance();
                        // A null payment method becomes the enum's zero value through
                        // GetValueOrDefault.
                        item.PaymentMethod = (PaymentMethodEmployee) aggregate.Key.GetValueOrDefault();
                        item.TotalCount = aggregate.Count();
                        item.TotalAmount = aggregate.Sum(a => a.CachedAmount.GetValueOrDefault());
                        // Only the first entity's account is reported, so a group that spans
                        // several accounts shows just one of them.
                        item.AccountId = aggregate.First().AccountId;
                        return item;
                    })
                    .ToList();


            return new ExecutePayRunContainerResult {PayRunSummary = summary};
        }

        /// <summary>
        /// Builds a single event from one template against the given tree and returns its journal
        /// transaction in legacy form. Nothing is saved under EventsFromTemplate, so the pay run
        /// state is unchanged.
        /// </summary>
        public IJournalTransaction PreviewJournals(IPayEmployeeTemplateContainer container,
            Tree<IBusinessOperation> context,
            bool ignoreWarnings)
        {
            var employeePaymentEventService = new EmployeePaymentEventService();

            var employeePaymentEvent = employeePaymentEventService.GetNewItem(context,
                container.PayRun,
                container.EmployeePaymentTemplate);

            return employeePaymentEventService.GetJournalTransaction(context, employeePaymentEvent).ToLegacy();
        }
    }
}
