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

        /// <summary>The aggregate as it is saved in the company file, which the container service put in the scope before an update.</summary>
        public static T GetDatabaseAggregateRoot<T>(this IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, T>(ScopedValues.DatabaseAggregateRoot);
        }
    }
}
