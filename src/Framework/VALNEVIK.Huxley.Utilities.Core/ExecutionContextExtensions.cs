using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.Huxley.Utilities.Core
{
    public static class ExecutionContextExtensions
    {
        /// <summary>The execution context that InitializeDefaultOperationTree stores in the tree's scope.</summary>
        public static IExecutionContext GetExecutionContext(this IScopedDictionary scope)
        {
            return scope.GetScopedValue<ScopedValues, IExecutionContext>(ScopedValues.ExecutionContext);
        }
    }
}
