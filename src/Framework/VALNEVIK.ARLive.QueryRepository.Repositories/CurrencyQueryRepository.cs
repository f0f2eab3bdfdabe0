/*
 * Returns the currencies with any of the given record ids, cast to their projection interface and
 * loaded into a list; ids with no row are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CurrencyQueryRepository
    {
        public IEnumerable<ICurrencyProjection> GetCurrencyByIds(IExecutionContext executionContext, int[] ids)
        {
            return executionContext.Connection.Table<CurrencyEntity>()
                .Where(c => ids.Contains(c.RecordId))
                .Cast<ICurrencyProjection>()
                .ToList();
        }
    }
}
