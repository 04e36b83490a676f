using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	/// <summary>
	/// The chat service: one support chat for the user, its issues, messages and files.
	/// </summary>
	public interface IChatNetApi
	{
		/// <summary>
		/// Opens a new issue and returns the chat it belongs to.
		/// </summary>
		Task<ChatInfo> ConnectToChat(string userName, Dictionary<string, string> additionalParameters);

		Task<MobileGetPortalIdResult> TryGetPortalIdOrNull();

		Task<ChatInfo> UpdatePortalId(ChatInfo chatInfo);

		Task<ChatIssues> GetIssuesForTopic(ChatInfo chatInfo);

		Task<ChatIssueStatus> GetIssueStatus(ChatInfo chatInfo);

		Task<int> GetAvailableTechnicianCount(ChatInfo chatInfo);

		/// <summary>
		/// The messages of the open issue after the last received one.
		/// </summary>
		Task<ChatMessageResponse[]> GetMessages(ChatInfo chatInfo, CancellationToken cancellationToken);

		Task<ChatMessageResponse[]> GetManyIssuesMessages(ChatInfo chatInfo, IEnumerable<Guid> issuesIds, CancellationToken cancellationToken);

		Task SendMessage(ChatInfo chatInfo, string message, Guid id);

		Task ChangeName(ChatInfo chatInfo, string name);

		Task<bool> IsTechnicianIsTyping(ChatInfo chatInfo);

		Task SendRating(ChatInfo chatInfo, ChatTechnicianRating rating);

		Task<FileUploadResult> UploadFile(ChatInfo chatInfo, byte[] bytes, string fileName);

		Task SendFileLink(ChatInfo chatInfo, FileUploadResult file, Guid id);

		Task<byte[]> DownloadFile(ChatInfo chatInfo, string fileLink);
	}
}
