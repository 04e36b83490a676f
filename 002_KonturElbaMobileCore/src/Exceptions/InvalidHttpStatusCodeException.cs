/*
 * ElbaWebException for an unexpected HTTP status. It sets no user text, so the handler shows the
 * generic server connection error.
 */
using System;


namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class InvalidHttpStatusCodeException : ElbaWebException
    {
        public InvalidHttpStatusCodeException(string serverErrorMessage)
            : base(serverErrorMessage)
        {
        }

        public InvalidHttpStatusCodeException(string serverErrorMessage, Exception innerException)
            :base(serverErrorMessage, innerException)
        {

        }
    }
}
