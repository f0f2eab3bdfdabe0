/*
 * Processes a pay superannuation event container and serves the related read requests.
 * InitializeNewBusinessOperationTree stores lookup data in the operation tree's scoped values,
 * mostly as Lazy wrappers, so that later operations and validators can read it.
 * BuildBusinessOperationTree adds the insert operations, and for some reversals an extra call to
 * the super service. The validation and mapping overrides then filter the validation results and
 * read the saved entities back into a result. The public load and preview methods each build their
 * own tree first, and GetSuperServiceBatchValidationError calls the super service directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.API.Enums;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.Services.Extensions;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class PaySuperannuationContainerService :
        ContainerService<IPaySuperannuationContainer, IPaySuperannuationContainerResult>, IPaySuperannuationContainerService
    {
        /// <summary>
        /// Most values are wrapped in Lazy so their queries run only when something first reads
        /// them. Two queries run at once: the reversal event lookup and the payroll settings. The
        /// return value is the base tree with all these scoped values added.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IPaySuperannuationContainer container)
        {
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            var paySuperannuationEvent = container.PaySuperannuationEvent;

            // In this branch the projection is stored as a plain dictionary, but in the other
            // branch it is stored as a Lazy dictionary. Anything reading this key therefore gets a
            // different type in each mode. ReversalBusinessEventId.Value throws if the reversal
            // carries no id.
            if (paySuperannuationEvent != null && paySuperannuationEvent.IsReversal)
            {
                //Load reversal event line data for validations
                var paySuperEventProjection = new PaySuperQueryRepository().GetPaySuperEventById(executionContext,
                    paySuperannuationEvent.ReversalBusinessEventId.Value);
                // ToDictionary throws if two lines share an EmployeePaymentEventLineId.
                operationTree.SetScopedValue(ScopedValues.IPaySuperSummaryProjectionCollection,
                    paySuperEventProjection.Lines.ToDictionary(c => c.EmployeePaymentEventLineId));
            }
            else
            {
                //Used for IPaySuperSummaryValidation when in Create Mode
                operationTree.SetScopedValue(ScopedValues.IPaySuperSummaryProjectionCollection,
                    new Lazy<IDictionary<int, IPaySuperSummaryProjection>>(() =>
                        new PaySuperSummaryQueryRepository().GetAll(executionContext)));
            }

            // With no event, none of the next four scoped values are set, so nothing may read them
            // later.
            if (paySuperannuationEvent != null)
            {
                // ToArray takes the line ids now. The lazy registration query then uses these ids
                // even if the lines change before it runs.
                var employeePaymentEventLineIds = paySuperannuationEvent.Lines.Select(l => l.EmployeePaymentEventLineId).ToArray();
                operationTree.SetScopedValue(ScopedValues.EmployeePaySuperRegistrationDetails,
                    new Lazy<IDictionary<int, IPaySuperEmployeeProjection>>(() =>
                        new PaySuperEmployeeRegistrationQueryRepository().GetEmployeeDetailsForPaySuper(
                            executionContext, employeePaymentEventLineIds)));

                // The lambdas below read container.PaySuperannuationEvent.DateOccurred when the
                // value is first read, not when it is registered.
                operationTree.SetScopedValue(ScopedValues.AdjustmentEvents, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetAdjustmentEventByBusinessEventDate(executionContext, container.PaySuperannuationEvent.DateOccurred)));
                operationTree.SetScopedValue(ScopedValues.ProfitAndLossJournalTransactions, new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() => new GeneralAccountingEventQueryRepository().GetProfitAndLossJournalTransactionByDate(executionContext, container.PaySuperannuationEvent.DateOccurred)));
                operationTree.SetScopedValue(ScopedValues.ProfitSplits, new Lazy<IDictionary<int, IProfitSplit>>(() => new ProfitSplitQueryRepository().GetAll(executionContext)));
            }

            // This and the following scoped values are set whether or not an event is present.
            operationTree.SetScopedValue(ScopedValues.IdentifierSequenceNumbers, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() =>
                new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));

            // DateTime.Today is taken on first read, so a value first read after midnight uses the
            // new date.
            operationTree.SetScopedValue(ScopedValues.AllEmployeePayrollDetails,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    new EmployeePayrollDetailQueryRepository().GetAll(executionContext, DateTime.Today)));

            // Built from the tree's employee payroll details and re-keyed by employee id, on first
            // read only.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailIdKeyedDictionary,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            operationTree.SetScopedValue(ScopedValues.AllPaySuperEmployeeProjections,
                new Lazy<IDictionary<int, IPaySuperEmployeeProjection>>(() =>
                    new PaySuperEmployeeRegistrationQueryRepository().GetAll(executionContext)));

            // The settings are loaded now because their two default category ids are captured by
            // the lazy category query below.
            var payrollSettings = new PayrollSettingsQueryRepository().GetAll(executionContext);
            operationTree.SetScopedValue(ScopedValues.PayrollCategories,
                new Lazy<IDictionary<int, IPayrollCategoryProjection>>(() =>
                    new PayrollCategoryQueryRepository().GetAll(executionContext,
                        payrollSettings.DefaultFederalWagesPayrollCategoryId,
                        payrollSettings.DefaultFederalHoursPayrollCategoryId)));

            operationTree.SetScopedValue(ScopedValues.AllCards, new Lazy<IDictionary<int, ICardProjection>>(
                () => new CardQueryRepository().GetByCardType(executionContext, CardType.Employee)));

            return operationTree;
        }

        /// <summary>
        /// The authentication token is set first, before the insert and reversal operations are
        /// added. The reversal step runs on the tree that the insert step returns.
        /// </summary>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IPaySuperannuationContainer container)
        {
            businessOperationTree.SetScopedValue(AuthenticationTokenScopeValues.AuthenticationToken, container.AuthenticationToken);
            businessOperationTree = new PaySuperannuationEventService().InsertItem(businessOperationTree, container.PaySuperannuationEvent);
            businessOperationTree = AddReversalBusinessOperationForStatuses(businessOperationTree, container);

            return businessOperationTree;
        }

        /// <summary>
        /// Adds the reversal-completion operation only for a reversal event whose batch has a
        /// non-blank id and one of the five listed statuses. For example, a reversal with status
        /// Sent and id "B1" gets the operation. A reversal with a null status, or with any status
        /// not in the list, returns the tree unchanged.
        /// </summary>
        protected Tree<IBusinessOperation> AddReversalBusinessOperationForStatuses(
            Tree<IBusinessOperation> businessOperationTree, IPaySuperannuationContainer container)
        {
            var allowableReversePaymentStatuses = new List<BatchPaymentStatusCode>
            {
                BatchPaymentStatusCode.ReversePaymentNotSent,
                BatchPaymentStatusCode.ReversePaymentSent,
                BatchPaymentStatusCode.ReversePaymentRejected,
                BatchPaymentStatusCode.PendingApproval,
                BatchPaymentStatusCode.Sent
            };

            // The BatchPaymentStatus null check comes before .Code, so short-circuit evaluation
            // keeps a null status from throwing.
            if (container.BatchPayment != null && !string.IsNullOrWhiteSpace(container.BatchPayment.BatchPaymentId) &&
                container.PaySuperannuationEvent.IsReversal && (container.BatchPayment.BatchPaymentStatus != null) &&
                allowableReversePaymentStatuses.Contains(container.BatchPayment.BatchPaymentStatus.Code))
            {
                // Service URL, application version and data file id come from the execution
                // context, and the token from the container. GetSuperServiceBatchValidationError
                // uses the same set of values.
                var executionContext = businessOperationTree.GetExecutionContext();
                var superServiceUrl = executionContext.Configuration.LiveSuperApiUrl;
                var developerApplicationVersion = executionContext.ApplicationVersion;
                var cdfId = executionContext.Licence.DataFileGuid;

                businessOperationTree =
                    new UpdateReversalCompletedWithSuperService().GetUpdateReversalCompletedBusinessOperation(
                        businessOperationTree, container.BatchPayment.BatchPaymentId, superServiceUrl, developerApplicationVersion, cdfId, container.AuthenticationToken);
            }

            return businessOperationTree;
        }

        /// <summary>
        /// The base visitor list is extended with factories rather than instances, so each call to
        /// a factory yields a new visitor.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var businessOperationTreeVisitors = base.BusinessOperationTreeVisitors();
            businessOperationTreeVisitors.Add(() => new ExternalServiceOperationMappingVisitor());
            businessOperationTreeVisitors.Add(() => new SequenceNumberVisitor());

            return businessOperationTreeVisitors;
        }

        /// <summary>
        /// A missing event throws instead of returning false, so the true return is the only value
        /// this method produces.
        /// </summary>
        protected override bool ValidateContainer(IPaySuperannuationContainer container)
        {
            if (container.PaySuperannuationEvent == null)
            {
                throw new ArgumentException("You must provide a PaySuperannuationEvent to process", nameof(container));
            }

            return true;
        }

        /// <summary>
        /// Validates the event against the scoped data in context. Results coded NoValidationError
        /// are dropped, so an empty list means no errors or warnings.
        /// </summary>
        protected override IPaySuperannuationContainerResult ValidateBusinessOperations(IScopedDictionary context,
            IPaySuperannuationContainer container)
        {
            var validator = new PaySuperannuationEventValidator();
            var results = validator.ValidateAggregate(context, container.PaySuperannuationEvent);

            // The result is typed dynamic so that ValidationResults.AddRange binds at run time on
            // the generated instance.
            dynamic result = ARLiveDynamicType<IPaySuperannuationContainerResult>.NewInstance();
            result.ValidationResults.AddRange(results.Where(c => c.Code != ValidationResultCode.NoValidationError));
            return result;
        }

        /// <summary>
        /// Single throws unless exactly one non-system PaySuper business event was saved. This
        /// covers both no match and several matches.
        /// </summary>
        protected override IPaySuperannuationContainerResult MapBusinessEntityToResult(IPaySuperannuationContainer container, IScopedDictionary context,
            IExecutionContext executionContext)
        {
            var result = ARLiveDynamicType<IPaySuperannuationContainerResult>.NewInstance();
            var entityName = new BusinessEventEntityFactory().ForEntityName;
            var newSuperEvent = context.GetBusinessEntities<BusinessEventEntity>(entityName)
                .Single(x => x.Type == (int)PaymentBusiness.PaySuper && x.IsSystem == false); // AR-18260: Check that the pay super event is not system-generated (can happen when saving a pay run with an event reversal)

            result.BatchPayment = new SuperBatchPayment
            {
                PaySuperRecordId = newSuperEvent.RecordId,
                PaySuperEventId = newSuperEvent.Description
            };

            //Only get status for non-reversal event:
            if (!newSuperEvent.ReversalBusinessEventId.HasValue)
            {
                // The scoped context is cast to the database command tree so that the visitor can
                // search it for saved entities. Single throws unless exactly one
                // SuperPortalEventInfoEntity save operation is found.
                var databaseCommandTree = (Tree<IDatabaseCommandOperation>)context;
                var infoEntity = databaseCommandTree
                    .Apply(new FindDatabaseOperationVisitor<SaveEntityOperation<SuperPortalEventInfoEntity>,SuperPortalEventInfoEntity>(a => a.Entity),
                        visitor => visitor.Results.Single());
                result.BatchPayment.BatchPaymentId = infoEntity.SuperBatchId;
                // A null status on the info entity leaves BatchPaymentStatus null.
                // LoadSuperSummaryForId instead substitutes an empty status.
                result.BatchPayment.BatchPaymentStatus = infoEntity.Status != null
                    ? new BatchPaymentStatus(infoEntity.StatusCode, infoEntity.Status)
                    : null;
            }

            return result;
        }

        /// <summary>
        /// Returning false means warnings are never shown to the user, whatever the results
        /// contain.
        /// </summary>
        protected override bool DisplayWarningsToUser(IEnumerable<IValidationResult> results)
        {
            return false;
        }

        /// <summary>
        /// Uses a fresh container instance, so only the scoped values that do not depend on an
        /// event are certain to be present. NextEventId is the formatted PaySuper identifier
        /// returned by the identifier sequence service.
        /// </summary>
        public PaySuperannuationContainerResult LoadSuperSummary(IExecutionContext executionContext)
        {
            var operationTree = InitializeNewBusinessOperationTree(
                executionContext,
                ARLiveDynamicType<IPaySuperannuationContainer>.NewInstance());
            var result = new PaySuperannuationContainerResult();
            var paySuperannuationEventService = new PaySuperannuationEventService();
            result.PaySuperannuationSummaryList = paySuperannuationEventService.LoadSuperSummary(operationTree);
            result.NextEventId = GetNextEventId(operationTree, IdentifierSequenceEventType.PaySuper);

            return result;
        }

        private static string GetNextEventId(Tree<IBusinessOperation> businessOperationTree, IdentifierSequenceEventType type)
        {
            var identifierSequenceService = new IdentifierSequenceService();
            return identifierSequenceService.IncrementAndReturnFormattedValue(businessOperationTree, type);
        }

        /// <summary>
        /// The projection is loaded into the tree before the event service receives the tree. The
        /// result is then copied field by field from that projection.
        /// </summary>
        public PaySuperannuationEventResult LoadSuperSummaryForId(IExecutionContext executionContext, int superEventId)
        {
            var operationTree = InitializeNewBusinessOperationTree(
                executionContext,
                ARLiveDynamicType<IPaySuperannuationContainer>.NewInstance());

            LoadSuperEventById(executionContext, superEventId, operationTree);
            var result = new PaySuperannuationEventResult();
            result.NextEventId = GetNextEventId(operationTree, IdentifierSequenceEventType.PaySuper);
            var paySuperEventProjection = new PaySuperannuationEventService().GetPaySuperEventById(operationTree);
            var paySuperannuationEvent = ARLiveDynamicType<IPaySuperannuationEvent>.NewInstance();

            ((dynamic)paySuperannuationEvent).Id = paySuperEventProjection.Id;
            ((dynamic)paySuperannuationEvent).IsReversal = paySuperEventProjection.IsReversal;
            paySuperannuationEvent.AccountId = paySuperEventProjection.AccountId;
            paySuperannuationEvent.EventId = paySuperEventProjection.Description;
            paySuperannuationEvent.Memo = paySuperEventProjection.Memo;
            paySuperannuationEvent.DateOccurred = paySuperEventProjection.DateOccurred;
            result.PaySuperannuationEvent = paySuperannuationEvent;
            result.PaySuperannuationSummaryList = paySuperEventProjection.Lines;
            paySuperannuationEvent.IsFinanciallyEditable = paySuperEventProjection.IsEditable;
            result.BatchPayment = new SuperBatchPayment
            {
                BatchPaymentId = paySuperEventProjection.SuperBatchId,
                PaySuperRecordId = paySuperEventProjection.Id,
                PaySuperEventId = paySuperEventProjection.Description,
                BatchPaymentStatus = paySuperEventProjection.BatchPaymentStatus ?? new BatchPaymentStatus()
            };

            return result;
        }

        private static void LoadSuperEventById(IExecutionContext executionContext, int superEventId, Tree<IBusinessOperation> operationTree)
        {
            var paySuperEventProjection = new PaySuperQueryRepository().GetPaySuperEventById(executionContext, superEventId);

            // The projection is stored under a string key rather than a ScopedValues constant. Any
            // reader must use exactly this text.
            operationTree.SetScopedValue("GetSuperEventByIdProjection", paySuperEventProjection);
        }
        
        /// <summary>
        /// Only initializes the tree, without BuildBusinessOperationTree, and then asks the event
        /// service for the journal recap of the container's event. The recap is converted to the
        /// legacy journal shape before it is returned.
        /// </summary>
        public IJournalTransaction PreviewJournals(IPaySuperannuationContainer container, IExecutionContext executionContext)
        {
            var operationTree = InitializeNewBusinessOperationTree(
                executionContext,
                container);

            var journals = new PaySuperannuationEventService().RecapJournalTranaction(operationTree, container.PaySuperannuationEvent);
            return journals.ToLegacy();
        }


        /// <summary>
        /// Returns nothing. The batch validation response from the super service goes straight to
        /// MSuperServiceErrorHandler, which handles any line errors.
        /// </summary>
        public void GetSuperServiceBatchValidationError(IGetBatchValidationContainer container, IExecutionContext executionContext)
        {
            var superServiceUrl = executionContext.Configuration.LiveSuperApiUrl;
            var authenticationToken = container.AuthenticationToken;
            var cdfId = executionContext.Licence.DataFileGuid;
            var developerApplicationVersion = executionContext.ApplicationVersion;
            var msuperService = new MSuperService(superServiceUrl, developerApplicationVersion)
            {
                AuthenticationToken = authenticationToken,
                CdfId = cdfId
            };
            var superServiceResponse = msuperService.GetBatchValidationError(container.BatchPaymentId);
            new MSuperServiceErrorHandler().ProcessSuperServiceLineErrors(superServiceResponse);
        }
        
    }
}
