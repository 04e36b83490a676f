/*
 * Wraps an exception as an action result. Its executor throws a new exception with the wrapped one
 * as the inner exception, so dispatching this result turns it back into a failure for the caller.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ActionResults
{
    public class ExceptionActionResult : IActionResult
    {
        public ExceptionActionResult(Exception exception)
        {
            Exception = exception;
        }

        public readonly Exception Exception;

        public class ExceptionActionResultExecutor : IActionResultExecutor<ExceptionActionResult>
        {
            public void Execute(ExceptionActionResult actionResult)
            {
                throw new Exception("action resulted in exception", actionResult.Exception);
            }
        }
    }
}
