using System.Linq;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.QueryRepository.Utilities
{
    public static class OperationTreeScopeExtensions
    {
        /// <summary>The saved business events that the container's events edit, by id.</summary>
        public static IDictionary<int, T> GetBusinessEventByIds<T>(this Tree<IBusinessOperation> tree)
        {
            return tree.GetScopedValue<ScopedValues, IDictionary<int, T>>(ScopedValues.BusinessEventByIdsForValidation);
        }

        /// <summary>
        /// The saved version of the aggregate that the container edits, under the key its container service or validator
        /// stores it; default when none.
        /// </summary>
        public static T GetDatabaseAggregateRoot<T>(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetFirstScopedValue<T>(ScopedValues.DatabaseAggregateRoot, ScopedValues.InitialCompanyDefaultForm, ScopedValues.PreviousCompanyPreferences, ScopedValues.PreviousProfitSplit);
        }

        /// <summary>The value stored under the first of the keys that the scope holds (services store the same data under different keys); default when none.</summary>
        public static T GetFirstScopedValue<T>(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope, params ScopedValues[] keys)
        {
            return keys.Select(key => scope.GetScopedValue<ScopedValues, T>(key, false)).FirstOrDefault(value => value != null);
        }

        /// <summary>The compliance region of the company file.</summary>
        public static Huxley.API.Core.ComplianceRegion GetComplianceRegion(this Tree<IBusinessOperation> tree)
        {
            return tree.GetScopedValue<ScopedValues, Huxley.API.Projections.ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection).ComplianceRegion;
        }

        public static VALNEVIK.Huxley.API.Projections.ICompanySettingsProjection GetCompanySettings(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, VALNEVIK.Huxley.API.Projections.ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection);
        }

        public static VALNEVIK.Huxley.API.Projections.IAccountingPropertiesProjection GetAccountingProperties(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, VALNEVIK.Huxley.API.Projections.IAccountingPropertiesProjection>(ScopedValues.AccountingPropertiesProjection);
        }

        public static IDictionary<VALNEVIK.Huxley.API.Entities.DefaultAccountSettingType, VALNEVIK.Huxley.API.Projections.IDefaultAccountSettingProjection> GetDefaultAccountSettings(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, IDictionary<VALNEVIK.Huxley.API.Entities.DefaultAccountSettingType, VALNEVIK.Huxley.API.Projections.IDefaultAccountSettingProjection>>(ScopedValues.DefaultAccountSettingProjection);
        }
    }
}
