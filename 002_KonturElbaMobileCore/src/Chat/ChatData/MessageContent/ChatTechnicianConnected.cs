using System;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent
{
	/// <summary>
	/// Модель из json ответа от сервера со структурой.
	/// </summary>
	public class ChatTechnicianConnected
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Surname { get; set; }

		public string PhotoLink { get; set; }
	}
}
