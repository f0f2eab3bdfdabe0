/*
 * Defines the contract of container services: a request marked as IObjectContainer is validated or
 * processed against an execution context, and the result carries validation results; processing
 * also says whether warnings are ignored.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.API.Container.Services.Base
{
    /// <summary>Marks the request objects that container services process.</summary>
    public interface IObjectContainer
    {
    }

    public interface IContainerResult
    {
        IEnumerable<IValidationResult> ValidationResults { get; set; }
    }

    public interface IContainerService<TContainer, TResult>
    {
        TResult ProcessContainer(TContainer container, IExecutionContext executionContext, bool ignoreWarnings);

        TResult ValidateContainer(TContainer container, IExecutionContext executionContext);
    }
}
