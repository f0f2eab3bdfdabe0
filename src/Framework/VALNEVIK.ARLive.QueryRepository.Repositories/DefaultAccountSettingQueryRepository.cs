/*
 * Returns every default account setting, keyed by its setting type rather than its record id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class DefaultAccountSettingQueryRepository
    {
        public IDictionary<DefaultAccountSettingType, IDefaultAccountSettingProjection> GetAllDefaultSettings(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<DefaultAccountSettingEntity>()
                .ToDictionary(s => s.SettingType, s => (IDefaultAccountSettingProjection)s);
        }
    }
}
