/*
 * WebException subtype that carries an optional user-facing text beside the server error message.
 * Only the last constructor sets that text. ExceptionsHandler shows it when filled, and otherwise
 * shows a generic server connection error.
 */
using System;
using System.Net;


namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class ElbaWebException : WebException
    {
        public string UserExceptionText { get; set; }

        public ElbaWebException()
        {
        }

        public ElbaWebException(string serverErrorMessage)
            : base(serverErrorMessage)
        {
        }

        public ElbaWebException(string serverErrorMessage, Exception innerException)
            : base(serverErrorMessage, innerException)
        {
        }

        public ElbaWebException(string serverErrorMessage, string userExceptionText)
            :base(serverErrorMessage)
        {
            this.UserExceptionText = userExceptionText;
        }
    }
}
