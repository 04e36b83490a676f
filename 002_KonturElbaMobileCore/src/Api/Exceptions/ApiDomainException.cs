/*
 * Exception for a server-side processing failure that carries a fixed Russian message for the
 * user, asking them to retry later or report the error.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Api.Exceptions
{
    public class ApiDomainException : ElbaWebException
    {
        public ApiDomainException()
        {
            UserExceptionText = "Сервер не смог обработать запрос. Попробуйте позже или напишите нам об ошибке.";
        }

        /// <summary>
        /// The server's error text goes to the base exception, while the user-facing text stays the
        /// same fixed message.
        /// </summary>
        public ApiDomainException(string serverErrorMessage)
            : base(serverErrorMessage)
        {
            UserExceptionText = "Сервер не смог обработать запрос. Попробуйте позже или напишите нам об ошибке.";
        }
    }
}
