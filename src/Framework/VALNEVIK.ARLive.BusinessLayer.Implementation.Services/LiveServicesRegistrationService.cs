using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class LiveServicesRegistrationService
    {
        /// <summary>Adds the request for the super portal's status of the service for the data file.</summary>
        public Tree<IBusinessOperation> GetSuperServiceStatusBusinessOperation(Tree<IBusinessOperation> tree, string serviceName)
        {
            var executionContext = tree.GetExecutionContext();
            tree.AddChild(new SuperServiceStatusBusinessOperation(serviceName, executionContext.Configuration.LiveSuperApiUrl,
                executionContext.ApplicationVersion, executionContext.Licence?.DataFileGuid));
            return tree;
        }
    }
}
