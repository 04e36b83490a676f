/*
 * Wraps a server error message in an ElbaWebException subtype dedicated to changing a chat message
 * id.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Chat
{
    public class ChangeChatMessageIdException : ElbaWebException
    {
        public ChangeChatMessageIdException(string serverErrorMessage) : base(serverErrorMessage)
        {
        }
    }
}
