using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.DataAccessLayer;
using VALNEVIK.ARLive.QueryRepository.Repositories;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Service used to process a request for identifier sequences using a client container.
    /// </summary>
    public class IdentifierSequenceContainerService :
        ContainerService<IIdentifierSequenceContainer, IIdentifierSequenceContainerResult>,
        IIdentifierSequenceContainerService
    {
        public IEnumerable<IIdentifierSequenceProjection> GetAllSequences(IExecutionContext executionContext)
        {
            var sequences = new IdentifierSequenceQueryRepository().GetAllSequences(executionContext);

            return sequences.Values;
        }
    }
}
