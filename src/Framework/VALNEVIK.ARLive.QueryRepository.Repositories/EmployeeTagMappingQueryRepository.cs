/*
 * Returns every employee tag mapping, keyed by record id and exposed through its projection
 * interface. An empty table gives an empty dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class EmployeeTagMappingQueryRepository
    {
        public IDictionary<int, IEmployeeTagMappingProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<EmployeeTagMappingEntity>().ToDictionary(e => e.RecordId, e => (IEmployeeTagMappingProjection)e);
        }
    }
}
