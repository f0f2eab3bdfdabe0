using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>The company file lacks data that a service needs.</summary>
    public class HuxleyDataException : Exception
    {
        public HuxleyDataException(ExceptionCodes code, string message) : base(message)
        {
            this.Code = code;
        }

        /// <summary>
        /// Lets callers branch on the failure kind without parsing the message text.
        /// </summary>
        public ExceptionCodes Code { get; }
    }
}
