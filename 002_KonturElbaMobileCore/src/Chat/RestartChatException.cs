/*
 * Distinct web exception type built from a server error message.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class RestartChatException : ElbaWebException
	{
		public RestartChatException(string serverErrorMessage)
			: base(serverErrorMessage)
		{
		}
	}
}
