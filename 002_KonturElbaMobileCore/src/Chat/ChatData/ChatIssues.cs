/*
 * Settable snapshot of a topic's issues: whether the user is authenticated, the closed issue ids,
 * and an open issue's id, queue state and status.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public class ChatIssues
	{
		public string Topic { get; set; }
		public bool IsUserAuthenticated { get; set; }
		public Guid[] ClosedIssuesId { get; set; }
		public bool OpenIssueExists { get; set; }
		public Guid? OpenIssueId { get; set; }
		public bool IsIssueInQueue { get; set; }
		public string IssueStatus { get; set; }
	}
}
