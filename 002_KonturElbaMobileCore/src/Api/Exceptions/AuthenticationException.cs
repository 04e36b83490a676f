/*
 * Plain exception for authentication failures that carries only a message.
 */
namespace Kontur.Elba.Mobile.Core.Api.Exceptions
{
    public class AuthenticationException : System.Exception
    {
        public AuthenticationException(string message)
            : base(message)
        {
        }
    }
}
