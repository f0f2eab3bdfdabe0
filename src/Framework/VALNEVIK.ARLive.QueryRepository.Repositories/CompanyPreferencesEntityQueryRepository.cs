/*
 * Returns a copy of the first company preferences row through its interface, made by CloneFactory,
 * or null when the table has no rows.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CompanyPreferencesEntityQueryRepository
    {
        public IIntCompanyPreferences GetAllCompanyPreferences(IExecutionContext executionContext)
        {
            var entity = executionContext.Connection.Table<CompanyPreferencesEntity>().FirstOrDefault();
            // The null check keeps the copy step from running on a missing row.
            return entity == null ? null : CloneFactory.Copy<CompanyPreferencesEntity, IIntCompanyPreferences, IIntCompanyPreferences>(entity);
        }
    }
}
