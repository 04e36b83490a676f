/*
 * Holds one chat session's ids, tokens, closed issues, last received message, technician and user
 * name.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public class ChatInfo
	{
		public Guid? IssueId { get; set; }
		public Guid? DriveUserId { get; set; }

		public string DriveToken { get; set;}
		public string AccessToken { get; set;}
		public string AuthSid { get; set; }

		public Guid[] ClosedIssuesId { get; set; }
		public Guid? LastReceivedMessageId { get; set; }

		public TechnicianInfo TechnicianInfo { get; set; }

		public bool Closed { get; set; }
		public bool Paused { get; set; }

		/// <summary>
		/// SetPaused and SetClosed keep the two flags exclusive: turning one on clears the other,
		/// and turning one off leaves the other unchanged. Setting the properties directly skips
		/// this rule.
		/// </summary>
		public void SetPaused(bool value)
		{
			if (value)
			{
				Closed = false;
			}

			Paused = value;
		}

		public void SetClosed(bool value)
		{
			if (value)
			{
				Paused = false;
			}
			
			Closed = value;
		}

		public string UserName { get; set; }

		public DateTime LastMessageTime { get; set; }
	}
}
