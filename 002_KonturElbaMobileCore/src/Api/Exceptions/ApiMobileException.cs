/*
 * Web exception for the mobile API that has an optional message and no extra state.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Api.Exceptions
{
    public class ApiMobileException : ElbaWebException
    {
        public ApiMobileException(string text)
            : base(text)
        {
        }

        public ApiMobileException()
        {
        }
    }
}
