/*
 * Reports the company's super-service registration status and availability status.
 * BuildBusinessOperationTree delegates to LiveServicesRegistrationService, which adds operations
 * for the named service, and ExternalServiceOperationMappingVisitor is appended to the visitors.
 * MapBusinessEntityToResult does not use the processed context. Instead it reads company settings
 * from CompanySettingsQueryRepository and converts the two stored status values into the result's
 * enums. The nested LiveServicesRegistrationContainerResult is a plain settable implementation of
 * the result interface.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;

namespace VALNEVIK.ARLive.Services
{
    public class LiveServicesRegistrationContainerService : ContainerService<ILiveServicesRegistrationContainer, ILiveServicesRegistrationContainerResult>, ILiveServicesRegistrationContainerService
    {
        public class LiveServicesRegistrationContainerResult
            : ILiveServicesRegistrationContainerResult
        {
            public IEnumerable<IValidationResult> ValidationResults { get; set; }

            public ILiveServiceRegisterStatus LiveServiceRegisterStatus { get; set; }

            public ISuperServiceAvailabilityStatus SuperServiceAvailabilityStatus { get; set; }
        }

        /// <summary>
        /// Keeps the base tree setup unchanged; no scoped values are added here.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ILiveServicesRegistrationContainer container)
        {
            return base.InitializeNewBusinessOperationTree(executionContext, container);
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ILiveServicesRegistrationContainer container)
        {
            // A new LiveServicesRegistrationService is created for each build, and the container's
            // ServiceName is its only input.
            return new LiveServicesRegistrationService().GetSuperServiceStatusBusinessOperation(businessOperationTree, container.ServiceName);
        }

        protected override bool ValidateContainer(ILiveServicesRegistrationContainer container)
        {
            return true;
        }

        /// <summary>
        /// Validation of the operations never yields errors, because an empty dynamic result is
        /// returned.
        /// </summary>
        protected override ILiveServicesRegistrationContainerResult ValidateBusinessOperations(IScopedDictionary context, ILiveServicesRegistrationContainer container)
        {
            return ARLiveDynamicType<ILiveServicesRegistrationContainerResult>.NewInstance();
        }

        protected override ILiveServicesRegistrationContainerResult MapBusinessEntityToResult(
            ILiveServicesRegistrationContainer container,
            IScopedDictionary context,
            IExecutionContext executionContext)
        {
            // Both container and context are ignored; the result depends only on the company
            // settings for this execution context.
            return GetSuperServiceStatusResult(executionContext);
        }

        private ILiveServicesRegistrationContainerResult GetSuperServiceStatusResult(
            IExecutionContext executionContext)
        {
            var result = ARLiveDynamicType<ILiveServicesRegistrationContainerResult>.NewInstance();
            result.LiveServiceRegisterStatus = ARLiveDynamicType<ILiveServiceRegisterStatus>.NewInstance();
            result.SuperServiceAvailabilityStatus = ARLiveDynamicType<ISuperServiceAvailabilityStatus>.NewInstance();
            // A fresh query runs on each call, so the statuses reflect what is stored at the time
            // of mapping.
            var repository = new CompanySettingsQueryRepository();
            var companySettingsProjection = repository.GetCompanySettings(executionContext);

            var status = companySettingsProjection.SuperStatus;
            // The explicit enum conversion works by underlying value and does no range check, so a
            // stored value with no matching member passes through as an unnamed enum value. For
            // example, if SuperStatus holds 2, the result is whichever member has value 2.
            result.LiveServiceRegisterStatus.LiveSuperServiceRegisterStatus =
                (LiveSuperServiceRegisterStatus) status;
            result.SuperServiceAvailabilityStatus.LiveSuperServiceAvailabilityStatus =
                (LiveSuperServiceAvailabilityStatus) companySettingsProjection
                    .SuperServiceStatus;

            return result;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Appended after the base visitors, so it runs alongside them when the tree is
            // visited.
            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }
    }
}
