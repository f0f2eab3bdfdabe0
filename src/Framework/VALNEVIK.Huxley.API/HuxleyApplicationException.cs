/*
 * An exception that carries an ExceptionCodes value, with the code's name as its message; the
 * string constructor leaves Code at its default value.
 */
using System;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyApplicationException : Exception
    {
        public HuxleyApplicationException(ExceptionCodes code) : base(code.ToString())
        {
            this.Code = code;
        }

        public HuxleyApplicationException(string message) : base(message)
        {
        }

        public ExceptionCodes Code { get; }
    }
}
