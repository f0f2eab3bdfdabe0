/*
 * Looks up the company properties whose name is one of those given, keyed by record id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CompanyPropertyQueryRepository : QueryRepository.API.Repositories.ICompanyPropertyQueryRepository
    {
        public IDictionary<int, ICompanyPropertyProjection> GetCompanyPropertyByName(IExecutionContext executionContext, params string[] names)
        {
            return executionContext.Connection.Table<CompanyPropertyEntity>()
                .Where(p => names.Contains(p.Name))
                .ToDictionary(p => p.RecordId, p => (ICompanyPropertyProjection)p);
        }
    }
}
