/*
 * WebException that the handler shows with a fixed title and retry-failure message.
 */
using System.Net;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class RetryRequestException : WebException
    {
        public RetryRequestException(string message) : base(message)
        {
        }
    }
}
