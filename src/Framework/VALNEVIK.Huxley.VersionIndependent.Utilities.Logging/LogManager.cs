/*
 * Hands out loggers that write errors, with the exception's text, to standard error, each tagged
 * with a type's full name.
 */
using System;
using System.Diagnostics;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public interface ILogger
    {
        void ErrorException(string message, Exception exception);
    }

    /// <summary>Loggers that write to standard error, named after the calling class.</summary>
    public static class LogManager
    {
        public static ILogger GetCurrentClassLogger(Type type = null)
        {
            // With no type given, the method one stack frame up is taken as the caller, and its
            // declaring type names the logger.
            return new StandardErrorLogger(type ?? new StackFrame(1, false).GetMethod()?.DeclaringType);
        }

        private class StandardErrorLogger : ILogger
        {
            private readonly string name;

            public StandardErrorLogger(Type type)
            {
                // A null type, as from a frame with no method, gives the name ARLive.
                this.name = type?.FullName ?? "ARLive";
            }

            public void ErrorException(string message, Exception exception)
            {
                Console.Error.WriteLine("ERROR " + this.name + ": " + message + Environment.NewLine + exception);
            }
        }
    }
}
