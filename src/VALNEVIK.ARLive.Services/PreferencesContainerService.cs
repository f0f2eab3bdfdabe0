/*
 * Saves a company preferences record by overriding the ContainerService hooks. The tree
 * initialiser stores a lazy loader for the stored preferences when the incoming record is not new.
 * The tree builder queues an insert or an update through PreferencesService, and validation runs
 * CompanyPreferencesValidator over the incoming record. Post-processing emits save-change events
 * when the context has an emitter, and PreferencesContainerResult carries back only the validation
 * results whose code is not OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen.Helpers;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.ARLive.Services
{
    public class PreferencesContainerService : ContainerService<IPreferencesContainer, IPreferencesContainerResult>,
        IPreferencesContainerService
    {


        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// When the preferences already exist, registers a Lazy under
        /// ScopedValues.PreviousCompanyPreferences. The repository query for all company
        /// preferences then runs only the first time a later step reads the value, and not at all
        /// if none does; new records get no such entry.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IPreferencesContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            if (!container.CompanyPreferences.IsNew)
            {
                businessOperationTree.SetScopedValue(ScopedValues.PreviousCompanyPreferences,
                    new Lazy<IIntCompanyPreferences>(() =>
                    {
                        var companyPreferencesQueryRepository = new CompanyPreferencesEntityQueryRepository();
                        return companyPreferencesQueryRepository.GetAllCompanyPreferences(executionContext);
                    }));
            }

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IPreferencesContainer container)
        {
            var preferencesService = new PreferencesService();
            // IsNew picks the branch: a new record becomes an insert, and an existing one becomes
            // an update that pairs the incoming record with the stored aggregate root read from
            // the tree.
            if (container.CompanyPreferences.IsNew)
            {
                preferencesService.InsertItem(businessOperationTree, container.CompanyPreferences);
            }
            else
            {
                var updatedCompanyPreferences = container.CompanyPreferences;
                var previousCompanyPreferences = businessOperationTree.GetDatabaseAggregateRoot<IIntCompanyPreferences>();
                preferencesService.UpdateItem(businessOperationTree, updatedCompanyPreferences, previousCompanyPreferences);
            }

            return businessOperationTree;
        }

        public override void PostProcessBusinessOperationTree(IPreferencesContainer container,
            IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Emission errors are logged and swallowed, so a failed event does not surface to the
            // caller; with no EventEmitter on the context, the visitor is never built.
            try
            {
                if (executionContext.EventEmitter != null)
                {
                    // The visitor is built with the licence's data file Guid and the company
                    // preferences event type, then passed to Apply on the whole tree.
                    var emitSaveChangeEventVisitor = new EmitSaveChangeEventVisitor(new BusinessOperationConverter(),
                        executionContext.Licence.DataFileGuid.GetValueOrDefault(),
                        EventTypeConstants.CompanyPreferencesEventType, executionContext.EventEmitter);
                    businessOperationTree.Apply(emitSaveChangeEventVisitor);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Unable to emit Preference Save event", ex);
            }
        }

        /// <summary>
        /// Accepts every container; record-level checks happen in ValidateBusinessOperations.
        /// </summary>
        protected override bool ValidateContainer(IPreferencesContainer container)
        {
            return true;
        }

        protected override IPreferencesContainerResult ValidateBusinessOperations(IScopedDictionary context, IPreferencesContainer container)
        {
            var companyPreferencesValidator = new CompanyPreferencesValidator();
            var validationResults = new List<IValidationResult>();

            validationResults.AddRange(companyPreferencesValidator.ValidateAggregate(context, container.CompanyPreferences));

            return new PreferencesContainerResult(validationResults);
        }

        /// <summary>
        /// Returns an empty result with no validation results and CompanyPreferences left null,
        /// whatever the saved entities hold.
        /// </summary>
        protected override IPreferencesContainerResult MapBusinessEntityToResult(IPreferencesContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return new PreferencesContainerResult();
        }
    }

    [Serializable]
    public class PreferencesContainerResult : IPreferencesContainerResult
    {
        public PreferencesContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public PreferencesContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            // Keeps only results whose Code differs from ErrorCodes.OK and copies them to a list,
            // so three results with one OK yield two entries and later enumeration does not re-run
            // the filter.
            ValidationResults = (from x in validationResults where x.Code != ErrorCodes.OK select x).ToList();
        }


        public IEnumerable<IValidationResult> ValidationResults { get; set; }
        public IIntCompanyPreferences CompanyPreferences { get; set; }

    }
}
