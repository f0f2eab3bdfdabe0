/*
 * Returns every custom list value, keyed by record id and exposed through its projection
 * interface, reading the whole table in one pass.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CustomListValueQueryRepository
    {
        public IDictionary<int, ICustomListValueProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<CustomListValueEntity>().ToDictionary(e => e.RecordId, e => (ICustomListValueProjection)e);
        }
    }
}
