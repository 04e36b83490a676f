/*
 * Concrete chat message kinds, each fixing its Type. User, Elbik and system messages carry text.
 * Technician messages add the sender's name, id and photo. Rating messages hold a technician and a
 * score, and the no-technicians marker carries no data. User and system messages start as read
 * because their constructors set MessageIsRead.
 */
using System;
using Kontur.Elba.Mobile.Core.Resources;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public abstract class ChatTextMessageView : ChatMessageView
	{
		public string Text { get; set; }
	}

	public class ChatUserMessageView : ChatTextMessageView
	{
		public ChatUserMessageView()
		{
			MessageIsRead = true;
		}

		public override ChatMessageViewType Type => ChatMessageViewType.User;

		public MessageSendType MessageSendType { get; set; }

		public override string ToString()
		{
			return base.ToString() + " TEXT:" + Text;
		}
	}

	public class ChatElbikMessageView : ChatTextMessageView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.Elbik;

		public override string ToString()
		{
			return base.ToString() + " TEXT:" + Text;
		}
	}

	public class ChatRatingMessageView : ChatMessageView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.Rating;

		public Guid? TechnicianId { get; set; }
		public string Name { get; set; }
		
		/// <summary>
		/// Rating is not serialized, so a stored rating message comes back with 0.
		/// </summary>
		[JsonIgnore]
		public int Rating { get; set; }

	}

	public class ChatTechnicianMessageView : ChatTextMessageView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.Technician;

		public string Name { get; set; }

		public Guid? TechnicianId { get; set; }

		public string TechnicianPhoto { get; set; }

		public override string ToString()
		{
			return $"{base.ToString()} TEXT:{Text} techId: {TechnicianId}";
		}
	}

	public class ChatSystemMessageView : ChatTextMessageView
	{
		public ChatSystemMessageView()
		{
			MessageIsRead = true;
		}

		public override ChatMessageViewType Type => ChatMessageViewType.System;

		/// <summary>
		/// The loader, typing flag and technician name exist only at runtime and are lost when the
		/// message is serialized.
		/// </summary>
		[JsonIgnore]
		public bool WithLoader { get; set; }

		[JsonIgnore]
		public bool TechnicianTyping { get; set; }

		[JsonIgnore]
		public string TechnicianName { get; set; }

		public override string ToString()
		{
			return base.ToString() + " TEXT:" + Text;
		}

	}

	public class NoTechniciansMessageView : ChatMessageView
	{
		public override ChatMessageViewType Type => ChatMessageViewType.NoTechnicians;
	}
}
