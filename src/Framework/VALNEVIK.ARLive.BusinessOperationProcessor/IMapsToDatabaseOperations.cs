using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.BusinessOperationProcessor
{
    /// <summary>A named business operation that gives DatabaseOperationTreeBuilderVisitor its own database operations.</summary>
    public interface IMapsToDatabaseOperations : IBusinessOperation
    {
        IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext);
    }
}
