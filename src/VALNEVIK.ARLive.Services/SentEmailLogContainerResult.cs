/*
 * Holds the sent email log projections returned to callers, together with their validation
 * results, and is marked serializable.
 */
namespace VALNEVIK.ARLive.Services
{
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.ARLive.API;
    using VALNEVIK.ARLive.API.Container.Services;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Projections;
    
    [System.Serializable]
    public class SentEmailLogContainerResult : ISentEmailLogContainerResult
    {
        /// <summary>
        /// Leaves SentEmailLogProjections null. Both constructors set ValidationResults to an empty
        /// sequence, so it is never null after construction.
        /// </summary>
        public SentEmailLogContainerResult()
        {
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }
        public SentEmailLogContainerResult(IList<ISentEmailLogProjection> sentEmailLogProjections)
        {
            this.SentEmailLogProjections = sentEmailLogProjections;
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public IList<ISentEmailLogProjection> SentEmailLogProjections { get; set; }
        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
