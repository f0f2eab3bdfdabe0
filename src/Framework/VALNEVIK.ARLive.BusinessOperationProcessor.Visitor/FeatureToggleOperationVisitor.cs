/*
 * For each feature-settings request, queries a feature-flag client built from the request's
 * service URL, container identifier and cloud flag. The feature's attributes are turned into a
 * string dictionary and added under the node as a response operation. Other nodes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.FeatureToggle;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Asks the feature-flag service for the settings of each requested feature and adds them as a response operation.</summary>
    public class FeatureToggleOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is GetFeatureSettingsBusinessOperation request))
            {
                return;
            }

            var attributes = new FeatureFlagClient(request.Configuration.FeatureFlagServiceUrl, request.Container.Identifier, request.IsCloudCompanyFile)
                .GetFeature(request.Container.Feature);
            var result = ARLiveDynamicType<IFeatureToggleContainerResult>.NewInstance();
            result.Feature = request.Container.Feature;
            // Each attribute value becomes a string through Convert.ToString. When the client
            // returns null, the settings are an empty dictionary rather than null.
            result.Settings = attributes?.ToDictionary(a => a.Key, a => Convert.ToString(a.Value)) ?? new Dictionary<string, string>();
            node.AddChild(new GetFeatureSettingsViaFeatureToggleServiceBusinessOperation(result));
        }
    }
}
