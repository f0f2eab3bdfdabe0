/*
 * Returns the first pay run document row as a projection, despite the name GetAll, or null when
 * the table is empty.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PayRunDocumentQueryRepository
    {
        public IPayRunDocumentProjection GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<PayRunDocumentEntity>().FirstOrDefault();
        }
    }
}
