/*
 * An exception that carries the validation results that failed, with their codes joined into the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyValidationException : Exception
    {
        /// <summary>
        /// A single result is wrapped in a one-element array and goes through the constructor
        /// below.
        /// </summary>
        public HuxleyValidationException(IValidationResult result) : this(new[] { result })
        {
        }

        /// <summary>
        /// The results are enumerated twice, once for the message and once for ToList; for example,
        /// codes A and B give "Validation failed: A, B".
        /// </summary>
        public HuxleyValidationException(IEnumerable<IValidationResult> results)
            : base("Validation failed: " + string.Join(", ", results.Select(r => r.Code)))
        {
            // ToList takes a copy, so later changes to the passed sequence don't show in
            // ValidationResults.
            this.ValidationResults = results.ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; }

        public HuxleyValidationException(IEnumerable<IValidationResult> results, string message) : base(message)
        {
            this.ValidationResults = results.ToList();
        }
    }
}
