/*
 * Lazily lists an exception and then its chain of inner exceptions, outermost first.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ExceptionExtensions
    {
        public static IEnumerable<Exception> Flatten(this Exception exception)
        {
            yield return exception;

            while (exception.InnerException != null)
            {
                // Stops when an exception is its own inner exception, which would otherwise loop
                // forever.
                if (exception == exception.InnerException)
                    yield break;
                exception = exception.InnerException;
                yield return exception;
            }
        }
    }
}
