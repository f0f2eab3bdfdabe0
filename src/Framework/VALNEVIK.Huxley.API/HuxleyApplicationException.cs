using System;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyApplicationException : Exception
    {
        public HuxleyApplicationException(ExceptionCodes code) : base(code.ToString())
        {
            this.Code = code;
        }

        public ExceptionCodes Code { get; }
    }
}
