/*
 * Returns the first user preferences row the connection yields, with no filter or ordering, or
 * null when the table is empty.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class UserPreferencesQueryRepository
    {
        public IUserPreferencesProjection GetCurrentUserPreferences(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<UserPreferencesEntity>().FirstOrDefault();
        }
    }
}
