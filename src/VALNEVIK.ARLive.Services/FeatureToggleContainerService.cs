/*
 * Looks up the settings of one feature toggle by building a business-operation tree and reading
 * the answer back out of the processed tree. BuildBusinessOperationTree first settles which
 * identifier to query with: the licence's data-file GUID for a fixed list of features, otherwise
 * the caller's identifier or, if that is blank, the licence serial number. It then adds a single
 * settings operation. ProcessBusinessOperationTree runs the configured visitors, which include
 * FeatureToggleOperationVisitor, and then searches the tree for the operation that carries the
 * container result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Packaging;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.DataFile;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;

namespace VALNEVIK.ARLive.Services
{
    public class FeatureToggleContainerService : ContainerService<IFeatureToggleContainer, IFeatureToggleContainerResult>, IFeatureToggleContainerService
    {
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Adds the feature-toggle visitor after whatever the base list already holds. Each
            // entry is a factory, so a new visitor is created every time one is invoked.
            visitors.Add(() => new FeatureToggleOperationVisitor());

            return visitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IFeatureToggleContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();

            // For listed features the caller's Identifier is always overwritten. A missing Licence
            // or data-file GUID falls back to Guid.Empty, converted to its string form.
            if (IsDataFileBasedFeature(container.Feature))
                container.Identifier = Convert.ToString(executionContext.Licence?.DataFileGuid ?? Guid.Empty);
            else if (string.IsNullOrWhiteSpace(container.Identifier))
                container.Identifier = executionContext.Licence.SerialNumber;

            // Exactly one settings operation is added, and it receives the container with the
            // Identifier already resolved above.
            businessOperationTree.AddChild(new GetFeatureSettingsBusinessOperation(executionContext.Configuration, container, executionContext.IsCloudCompanyFile));

            return businessOperationTree;
        }

        [Obsolete("Please do not use this hard coded function, it only remains for backward compatibility. Use the identifier you require on the container as a parameter.")]
        private bool IsDataFileBasedFeature(string feature)
        {
            // Matching uses Enumerable.Contains with default string equality, so a name must match
            // exactly, including case. A null feature is simply not found and returns false.
            string[] dataFileBasedIdFeatures =
            {
                "arl-payroll-final-pay-lsl-enabled",
                "arl-mfa-phone-enabled-readonly",
                "arl-mfa-phone-enabled-readonly-warning",
                "arl-flare-employee-onboarding-invite-default",
                "arl-flare-employee-onboarding-invite-options",
                "arl-flare-employee-review-invite-v2",
                "arl-payroll-super-contributions-cap",
                "arl-flare-partner-check",
            };

            return dataFileBasedIdFeatures.Contains(feature);
        }

        /// <summary>
        /// No container checks are made; every container passes.
        /// </summary>
        protected override bool ValidateContainer(IFeatureToggleContainer container)
        {
            return true;
        }

        /// <summary>
        /// Returns a fresh, empty result object, so this step never reports any failures.
        /// </summary>
        protected override IFeatureToggleContainerResult ValidateBusinessOperations(IScopedDictionary context, IFeatureToggleContainer container)
        {
            return ARLiveDynamicType<IFeatureToggleContainerResult>.NewInstance();
        }

        protected override IFeatureToggleContainerResult MapBusinessEntityToResult(IFeatureToggleContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            throw new NotImplementedException();
        }

        public override IFeatureToggleContainerResult ProcessBusinessOperationTree(IFeatureToggleContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            // Matches operations of the feature-toggle-service type and projects each one to
            // itself, so Results holds the operation instances.
            var findFeatureSettingsOperation = new FindBusinessOperationVisitor<GetFeatureSettingsViaFeatureToggleServiceBusinessOperation, GetFeatureSettingsViaFeatureToggleServiceBusinessOperation>(a => a);

            businessOperationTree.Apply(findFeatureSettingsOperation);

            // SingleOrDefault returns null when no match is found and throws
            // InvalidOperationException when the tree holds more than one.
            var feature = findFeatureSettingsOperation.Results.SingleOrDefault();

            // If nothing matched, the method returns null rather than an empty result.
            return feature?.ContainerResult;
        }
    }
}
