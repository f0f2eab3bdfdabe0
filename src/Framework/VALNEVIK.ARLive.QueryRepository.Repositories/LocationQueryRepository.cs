using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class LocationQueryRepository
    {
        public IDictionary<int, ILocationProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<LocationEntity>().ToDictionary(l => l.RecordId, l => (ILocationProjection)l);
        }

        /// <summary>The location that items are kept in unless a line names another; null when the file has none.</summary>
        public ILocationProjection GetDefaultLocation(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<LocationEntity>().FirstOrDefault(l => l.IsDefault);
        }
    }
}
