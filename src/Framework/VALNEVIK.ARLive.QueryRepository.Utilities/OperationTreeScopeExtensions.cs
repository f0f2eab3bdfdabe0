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

        /// <summary>The saved version of the aggregate that the container edits, as its validator put it in scope; default when none.</summary>
        public static T GetDatabaseAggregateRoot<T>(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, T>(ScopedValues.DatabaseAggregateRoot, false);
        }

        /// <summary>The saved version of the aggregate that the tree edits, as its container service stores it.</summary>
        public static T GetDatabaseAggregateRoot<T>(this Tree<IBusinessOperation> tree)
        {
            return tree.GetScopedValue<ScopedValues, T>(ScopedValues.DatabaseAggregateRoot);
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
