/*
 * Web exception for chat calls that can also carry the server's error status string.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class ChatWebException : ElbaWebException
	{
		public ChatWebException(string serverErrorMessage)
			: base(serverErrorMessage)
		{
		}

		public string ErrorStatus { get; set; }
	}
}
