namespace VALNEVIK.ARLive.Services.Container
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Huxley.API.Core.Validation;

    using VALNEVIK.ARLive.API.Container.Services;

    /// <summary>
    /// SingleTouchPayrollReadinessCheckContainerResult
    /// </summary>
    [Serializable]
    public class SingleTouchPayrollReadinessCheckContainerResult : ISingleTouchPayrollReadinessCheckContainerResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTouchPayrollReadinessCheckContainerResult"/> class.
        /// </summary>
        public SingleTouchPayrollReadinessCheckContainerResult()
        {
            // Empty rather than null, so callers can enumerate without a null check.
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTouchPayrollReadinessCheckContainerResult"/> class.
        /// </summary>
        /// <param name="validationResults">IEnumerable&lt;IValidationResult&gt;</param>
        public SingleTouchPayrollReadinessCheckContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            // Drops entries with Code None and copies the rest into a new list, so later changes
            // to the source are not seen. An input holding only None codes gives an empty result.
            this.ValidationResults = validationResults.Where(x => x.Code != Huxley.API.ValidationCodes.None).ToList();
        }
        
        /// <summary>
        /// Gets or sets the validation results.
        /// </summary>
        /// <value>The validation results.</value>
        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
