/*
 * Extends the container-result contract with a readable and settable sequence of validation
 * results.
 */
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Core.Validation;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.Services
{
    public interface IDeclareStpPayRunContainerResult : IContainerResult
    {
        /// <summary>
        /// The new modifier hides the same-named member inherited from IContainerResult.
        /// </summary>
        new IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
