/*
 * File message sent by a technician, adding the sender's name, id and photo to the file data. Its
 * TechnicianId lets the sticking calculator group it with the same technician's text messages.
 */
using System;
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json;
using SimpleContainer.Annotations;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// Сообщение с файлом, отправленное консультантом
	/// </summary>
	public class ChatTechnicianFileMessageView : ChatFileView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.TechnicianFile;

		public string Name { get; set; }

		public Guid? TechnicianId { get; set; }
		
		public string TechnicianPhoto { get; set; }

		public ChatTechnicianFileMessageView(ChatFile chatFile) : base(chatFile)
		{
		}
	}
}
