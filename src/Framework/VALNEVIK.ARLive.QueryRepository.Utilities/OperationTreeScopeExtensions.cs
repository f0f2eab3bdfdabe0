using System.Collections.Generic;
using VALNEVIK.Huxley.API.Operations;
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

        public static VALNEVIK.Huxley.API.Projections.ICompanySettingsProjection GetCompanySettings(this VALNEVIK.Huxley.Utilities.API.IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, VALNEVIK.Huxley.API.Projections.ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection);
        }
    }
}
