/*
 * Saves a company's default send-email profile through the container-service pipeline and offers
 * read-only lookups of profiles. When the tree is set up for an existing profile, a lazy loader
 * for the stored profile is registered as the database aggregate root. The build step then either
 * inserts a new profile or updates the existing one against that stored copy. Validation checks
 * only the default profile, and the mapped result after a save is blank. The query methods create
 * a fresh repository on each call and wrap what it returns in a result object.
 */
using System;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.BusinessObjectServices;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class CompanySendEmailProfileContainerService : ContainerService<
        ICompanySendEmailProfileContainer,
        ICompanySendEmailProfileContainerResult>, ICompanySendEmailProfileContainerService
    {
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            IExecutionContext executionContext,
            ICompanySendEmailProfileContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            var companySendEmailProfile = container.CompanyPreferences.DefaultSendEmailProfile;
            if (!companySendEmailProfile.IsNew)
            {
                // Lazy defers the database read until the aggregate root is first requested. The
                // profile's Id is passed as the default email sender id. New profiles get no
                // aggregate root, because there is nothing stored to load.
                businessOperationTree.SetScopedValue(ScopedValues.DatabaseAggregateRoot, new Lazy<Huxley.API.Entities.ICompanySendEmailProfile>(() => new CompanySendEmailProfileQueryRepository().GetCompanySendEmailProfileByDefaultEmailSenderId(executionContext, companySendEmailProfile.Id)));
            }

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            ICompanySendEmailProfileContainer container)
        {
            var service = new CompanySendEmailProfileService();

            if (container.CompanyPreferences.DefaultSendEmailProfile.IsNew)
            {
                service.InsertItem(businessOperationTree, container.CompanyPreferences.DefaultSendEmailProfile);
            }
            else
            {
                var entityToSave = container.CompanyPreferences.DefaultSendEmailProfile;
                // This reads the value registered in InitializeNewBusinessOperationTree, so the
                // lazy query runs here. UpdateItem receives both the incoming profile and the
                // stored one.
                var currentEntity = businessOperationTree.GetDatabaseAggregateRoot<Huxley.API.Entities.ICompanySendEmailProfile>();
                service.UpdateItem(businessOperationTree, entityToSave, currentEntity);
            }

            return businessOperationTree;
        }

        protected override bool ValidateContainer(ICompanySendEmailProfileContainer container)
        {
            // No container level validation currently required

            return true;
        }

        protected override ICompanySendEmailProfileContainerResult ValidateBusinessOperations(
            IScopedDictionary context,
            ICompanySendEmailProfileContainer container)
        {
            var validator = new CompanySendEmailProfileValidator();
            // Only DefaultSendEmailProfile is validated, and the result constructor discards
            // entries whose code is None.
            return new CompanySendEmailProfileContainerResult(validator.ValidateAggregate(context, container.CompanyPreferences.DefaultSendEmailProfile));
        }

        protected override ICompanySendEmailProfileContainerResult MapBusinessEntityToResult(
            ICompanySendEmailProfileContainer container,
            IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            // The container and entity are ignored, so callers get no profile, no collection and
            // an empty validation list.
            return new CompanySendEmailProfileContainerResult();
        }

        public CompanySendEmailProfileContainerResult GetCompanySendEmailProfileByDefaultEmailSenderId(IExecutionContext executionContext,
            int defaultEmailSenderId)
        {
            var companySendEmailProfile = new CompanySendEmailProfileQueryRepository().GetCompanySendEmailProfileByDefaultEmailSenderId(executionContext, defaultEmailSenderId);

            var result = new CompanySendEmailProfileContainerResult();
                // A null from the repository leaves CompanySendEmailProfile unset instead of
                // raising an error, so callers must check it for null.
                if (companySendEmailProfile != null)
                {
                    result.CompanySendEmailProfile = companySendEmailProfile;
                }
            return result;
        }

        public Huxley.API.Entities.ICompanySendEmailProfile GetCompanyDefaultSendEmailProfile(IExecutionContext executionContext)
        {
            // Unlike the other lookups, this returns the repository entity directly rather than
            // wrapping it in a container result.
            return new CompanySendEmailProfileQueryRepository().GetCompanyDefaultSendEmailProfile(executionContext);
        }

        public CompanySendEmailProfileContainerResult GetCompanySendEmailProfiles(IExecutionContext executionContext)
        {
            var companySendEmailProfiles = new CompanySendEmailProfileQueryRepository().GetCompanySendEmailProfiles(executionContext);
            
            var result = new CompanySendEmailProfileContainerResult();
            // A null from the repository leaves CompanySendEmailProfiles null rather than an empty
            // sequence.
            if (companySendEmailProfiles != null)
            {
                result.CompanySendEmailProfiles = companySendEmailProfiles;
            }

            return result;
        }

    }
}
