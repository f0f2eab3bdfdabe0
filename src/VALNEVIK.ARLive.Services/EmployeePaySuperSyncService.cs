/*
 * Syncs one employee card with the pay-super registration service. Sync loads the employee's
 * registration projection and asks RegisterEmployeesWithSuperService which outcome applies. Only
 * when work is needed does it wrap that employee in a container and run it through
 * ProcessContainer. The overrides below are the ContainerService hooks for that run:
 * BuildBusinessOperationTree hands the container's employees to RegisterEmployeesWithSuperService
 * to build the operation tree, and the validate and map hooks produce results with empty
 * validation lists.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container.ARLive;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class EmployeePaySuperSyncService : ContainerService<ISyncEmployeeRegistrationContainer, ISyncEmployeeRegistrationResult>
    {
        /// <summary>
        /// Returns Failed for a non-positive card id or a missing token, Skipped when the outcome
        /// is NotRequired, and otherwise the result for the outcome; error-severity validation
        /// results are thrown rather than returned. The token check comes after the outcome check,
        /// so an employee needing no sync is Skipped even without a token.
        /// </summary>
        public EmployeePaySuperSyncResult Sync(IExecutionContext executionContext, int cardId, string authenticationToken)
        {
            if (cardId <= 0)
            {
                return EmployeePaySuperSyncResult.Failed();
            }

            var employee = LoadEmployee(executionContext, cardId);

            // The outcome is computed once, before processing, and reused at the end, so the
            // returned result is based on the state found at load time.
            var outcome = new RegisterEmployeesWithSuperService().GetOutcome(employee);

            if (outcome == EmployeeRegistrationSyncOutcome.NotRequired)
            {
                return EmployeePaySuperSyncResult.Skipped();
            }

            if (string.IsNullOrWhiteSpace(authenticationToken))
            {
                return EmployeePaySuperSyncResult.Failed();
            }

            var container = ARLiveDynamicType<ISyncEmployeeRegistrationContainer>.NewInstance();
            container.CardId = cardId;
            container.AuthenticationToken = authenticationToken;
            // The same employee object is placed in the container, so the
            // LiveCardRegistrationProjection check below inspects that object after processing has
            // run.
            container.EmployeesToRegister = new List<IPaySuperEmployeeRegistrationProjection> { employee };

            var result = ProcessRegistration(container, executionContext);

            // A null result or a null validation list counts as no errors; warnings and other
            // non-error severities do not stop the sync.
            if (result != null && result.ValidationResults != null)
            {
                if (result.ValidationResults.Any(validation => validation.Severity == Severity.Error))
                {
                    throw new HuxleyValidationException(result.ValidationResults);
                }
            }

            // A Registered outcome only counts as success if the employee now has a live card
            // registration projection; otherwise Failed is returned even though nothing was
            // thrown.
            if (outcome == EmployeeRegistrationSyncOutcome.Registered && employee.LiveCardRegistrationProjection == null)
            {
                return EmployeePaySuperSyncResult.Failed();
            }

            return EmployeePaySuperSyncResult.For(outcome);
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree, ISyncEmployeeRegistrationContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();

            var liveSuperApiUrl = executionContext.Configuration.LiveSuperApiUrl;

            var productVersion = executionContext.ApplicationVersion;

            var fileGuid = executionContext.Licence.DataFileGuid;

            // A null employee list becomes an empty list, and ToList gives the service its own
            // list rather than the container's sequence.
            var employees = container.EmployeesToRegister == null
                ? new List<IPaySuperEmployeeRegistrationProjection>()
                : container.EmployeesToRegister.ToList();

            var service = new RegisterEmployeesWithSuperService();

            return service.GetRegisterEmployeeBusinessOperation(businessOperationTree, employees,
                liveSuperApiUrl, productVersion, fileGuid, container.AuthenticationToken);
        }

        /// <summary>
        /// Appends ExternalServiceOperationMappingVisitor after the base visitors; each entry is a
        /// factory, so a new visitor is created each time a factory is invoked.
        /// </summary>
        public override IList<System.Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<System.Func<IVisitor<IBusinessOperation>>> visitors = base.BusinessOperationTreeVisitors();

            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }

        /// <summary>
        /// Virtual, like LoadEmployee, so a subclass can replace the processing call or the
        /// repository lookup.
        /// </summary>
        protected virtual ISyncEmployeeRegistrationResult ProcessRegistration(
            ISyncEmployeeRegistrationContainer container, IExecutionContext executionContext)
        {
            return ProcessContainer(container, executionContext, true);
        }

        protected virtual IPaySuperEmployeeRegistrationProjection LoadEmployee(
            IExecutionContext executionContext, int cardId)
        {
            return new PaySuperEmployeeRegistrationQueryRepository()
                .GetEmployeeRegistrationByCardId(executionContext, cardId);
        }

        /// <summary>
        /// Throws instead of returning false for a non-positive card id; Sync already returns
        /// Failed in that case before any container is built.
        /// </summary>
        protected override bool ValidateContainer(ISyncEmployeeRegistrationContainer container)
        {
            if (container.CardId <= 0)
            {
                throw new System.ArgumentException("You must provide a card id to sync", "container");
            }

            return true;
        }

        /// <summary>
        /// This hook and MapBusinessEntityToResult both return a fresh result with an empty,
        /// non-null validation list, so this service adds no validation of its own at this stage.
        /// </summary>
        protected override ISyncEmployeeRegistrationResult ValidateBusinessOperations(
            IScopedDictionary context, ISyncEmployeeRegistrationContainer container)
        {
            var result = ARLiveDynamicType<ISyncEmployeeRegistrationResult>.NewInstance();
            result.ValidationResults = Enumerable.Empty<IValidationResult>();
            return result;
        }

        protected override ISyncEmployeeRegistrationResult MapBusinessEntityToResult(
            ISyncEmployeeRegistrationContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            var result = ARLiveDynamicType<ISyncEmployeeRegistrationResult>.NewInstance();
            result.ValidationResults = Enumerable.Empty<IValidationResult>();
            return result;
        }
    }
}
