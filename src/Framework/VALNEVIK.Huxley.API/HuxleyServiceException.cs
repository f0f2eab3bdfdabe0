using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>A service cannot serve the request in this context (company file, licence); the code says why.</summary>
    public class HuxleyServiceException : Exception
    {
        public HuxleyServiceException(ExceptionCodes code) : this(code, code.ToString())
        {
        }

        public HuxleyServiceException(ExceptionCodes code, string message) : base(message)
        {
            this.Code = code;
        }

        public ExceptionCodes Code { get; }
    }
}
