/*
 * A serializable plain result for a pay-bill-online data request, carrying a label, URL, message
 * title and content, and validation results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Result of a Pay Bill Online Data request.
    /// </summary>
    [Serializable]
    public class PayBillOnlineDataContainerResult : IPayBillOnlineDataContainerResult, IContainerResult
    {
        public PayBillOnlineDataContainerResult()
        {
            // This starts as an empty sequence rather than null, so it can be enumerated without a
            // null check until a setter replaces it.
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public string Label { get; set; }

        public string Url { get; set; }

        public string MessageContent { get; set; }

        public string MessageTitle { get; set; }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}
