/*
 * Client for the support chat service. Every request is built by the executor made in the
 * constructor and carries the chat's access token when there is one. Each request passes through
 * Send, which turns any answer other than OK into RestartChatException,
 * ChangeChatMessageIdException or ChatWebException. Most calls use Post, which sends a JSON body,
 * and Read, which parses the reply or gives default(T) for an empty one. Calls that need an issue
 * get it through IssueId, which throws before anything is sent when no issue is open, so
 * ConnectToChat must fill IssueId first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.Net;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	/// <summary>
	/// The support chat service, reached on the application's server under Chat/. Every call is a
	/// POST of the request as JSON and returns JSON, except the file upload (multipart) and the
	/// download (GET). A failed call answers with an error status: a closed or unknown issue makes
	/// the client start a new chat, a message id already taken makes it send under a new id.
	/// </summary>
	public class ChatNetApi : IChatNetApi
	{
		/// <summary>
		/// Sent as the topic on connect and when asking how many technicians are available.
		/// </summary>
		private const string TopicName = "mobile";
		private const string IssueClosedStatus = "IssueClosed";
		private const string IssueNotFoundStatus = "IssueNotFound";
		private const string MessageIdExistsStatus = "MessageIdExists";

		private readonly IHttpRequestExecutor executor;
		private readonly IMobileGetPortalIdApi mobileGetPortalIdApi;

		public ChatNetApi(Func<object, IHttpTransport> createTransport, ElbaEndpointSettings settings, IMobileGetPortalIdApi mobileGetPortalIdApi)
		{
			var httpEndpoint = new HttpEndpoint
			{
				Host = settings.Host,
				Protocol = settings.Protocol,
				Port = settings.Port,
				Base = "Chat/"
			};
			// The transport is created from an anonymous object holding the endpoint and must also
			// be an IHttpRequestExecutor, or the cast throws.
			executor = (IHttpRequestExecutor) createTransport(new { httpEndpoint });
			this.mobileGetPortalIdApi = mobileGetPortalIdApi;
		}

		/// <summary>
		/// The new issue starts under the user's name when one is known.
		/// </summary>
		public async Task<ChatInfo> ConnectToChat(string userName, Dictionary<string, string> additionalParameters)
		{
			// Without tokens the chat is still opened, with null AccessToken and AuthSid, and the
			// request then goes without an Authorization header.
			var portalId = await TryGetPortalIdOrNull();
			var chatInfo = new ChatInfo
			{
				AccessToken = portalId?.AccessToken,
				AuthSid = portalId?.AuthSid,
				UserName = userName,
				LastMessageTime = DateTime.Now
			};
			var response = await Post<ChatConnectResponse>("Connect", chatInfo, new ChatConnectRequest
			{
				TopicName = TopicName,
				AdditionalParameters = additionalParameters
			});
			// IssueId is set before ChangeName, which reads it and would otherwise throw
			// RestartChatException.
			chatInfo.IssueId = response.IssueId;
			chatInfo.DriveUserId = response.DriveUserId;
			if (!string.IsNullOrEmpty(userName))
				await ChangeName(chatInfo, userName);
			return chatInfo;
		}

		/// <summary>
		/// Null when the server cannot give the tokens, for example without a signed-in user.
		/// </summary>
		public async Task<MobileGetPortalIdResult> TryGetPortalIdOrNull()
		{
			try
			{
				return await mobileGetPortalIdApi.GetPortalId();
			}
			catch (Exception)
			{
				// A failure of any kind in the portal call ends up as null.
				return null;
			}
		}

		public async Task<ChatInfo> UpdatePortalId(ChatInfo chatInfo)
		{
			var portalId = await TryGetPortalIdOrNull();
			// When no tokens come back, the chat keeps its old ones; the same object is changed
			// and returned.
			if (portalId != null)
			{
				chatInfo.AccessToken = portalId.AccessToken;
				chatInfo.AuthSid = portalId.AuthSid;
			}

			return chatInfo;
		}

		public Task<ChatIssues> GetIssuesForTopic(ChatInfo chatInfo)
		{
			return Post<ChatIssues>("Issues", chatInfo, new ChatIssuesRequest());
		}

		public Task<ChatIssueStatus> GetIssueStatus(ChatInfo chatInfo)
		{
			return Post<ChatIssueStatus>("IssueStatus", chatInfo, new { issueId = IssueId(chatInfo) });
		}

		public async Task<int> GetAvailableTechnicianCount(ChatInfo chatInfo)
		{
			var topicInfo = await Post<ChatTopicInfoResponse>("TopicInfo", chatInfo, new ChatGetTopicAvailabiliyAsUserRequest { TopicName = TopicName });
			// An empty reply counts as no technicians.
			return topicInfo?.AvailableTechnicianCount ?? 0;
		}

		public async Task<ChatMessageResponse[]> GetMessages(ChatInfo chatInfo, CancellationToken cancellationToken)
		{
			var response = await Post<ChatGetMessagesResponse>("Messages", chatInfo, new ChatGetMessagesRequest
			{
				IssueId = IssueId(chatInfo),
				LastReceivedMessageId = chatInfo.LastReceivedMessageId
			}, cancellationToken);
			// An empty reply gives an empty array rather than null.
			return response?.messageResponse ?? Array.Empty<ChatMessageResponse>();
		}

		public async Task<ChatMessageResponse[]> GetManyIssuesMessages(ChatInfo chatInfo, IEnumerable<Guid> issuesIds, CancellationToken cancellationToken)
		{
			var response = await Post<ChatGetMessagesResponse>("ManyIssuesMessages", chatInfo, new ChatGetManyIssuesMessagesRequest
			{
				IssuesIds = issuesIds.ToArray()
			}, cancellationToken);
			return response?.messageResponse ?? Array.Empty<ChatMessageResponse>();
		}

		public Task SendMessage(ChatInfo chatInfo, string message, Guid id)
		{
			return Post<object>("SendMessage", chatInfo, new ChatSendMessageRequest
			{
				Id = id,
				IssueId = IssueId(chatInfo),
				NewMessage = message
			});
		}

		public Task ChangeName(ChatInfo chatInfo, string name)
		{
			return Post<object>("SetName", chatInfo, new ChatSetUserNameRequest { IssueId = IssueId(chatInfo), Name = name });
		}

		public Task<bool> IsTechnicianIsTyping(ChatInfo chatInfo)
		{
			return Post<bool>("IsTyping", chatInfo, new ChatIsUserTypingMessagesRequest
			{
				IssueId = IssueId(chatInfo),
				AskingAbout = AskingAboutUserType.Technician
			});
		}

		public Task SendRating(ChatInfo chatInfo, ChatTechnicianRating rating)
		{
			// With no technician known the rating goes with an empty id; the rating itself is sent
			// as its integer value.
			return Post<object>("SendRating", chatInfo, new ChatSendRatingRequest
			{
				IssueId = IssueId(chatInfo),
				TechnicianId = chatInfo.TechnicianInfo?.Id ?? Guid.Empty,
				Value = (int) rating
			});
		}

		public async Task<FileUploadResult> UploadFile(ChatInfo chatInfo, byte[] bytes, string fileName)
		{
			// Sent as a multipart upload rather than JSON and without a cancellation token; the
			// reply is still read as JSON.
			var request = executor.PostTo("UploadFile")
				.WithQuery("fileName", fileName)
				.WithFiles(new HttpFile(bytes, fileName));
			return await Read<FileUploadResult>(request, chatInfo, null);
		}

		public Task SendFileLink(ChatInfo chatInfo, FileUploadResult file, Guid id)
		{
			return Post<object>("SendFile", chatInfo, new ChatSendFileAsUserRequest
			{
				IssueId = IssueId(chatInfo),
				Id = id,
				FileLink = file.FileUrl,
				OriginalFileName = file.OriginalFileName
			});
		}

		public async Task<byte[]> DownloadFile(ChatInfo chatInfo, string fileLink)
		{
			var request = executor.Get("File").WithQuery("link", fileLink);
			// The whole file is copied into memory before its bytes are returned, and the response
			// is disposed afterwards.
			using (var response = await Send(request, chatInfo, null))
			using (var content = new MemoryStream())
			{
				await (await response.ReadContentAsStreamAsync()).CopyToAsync(content);
				return content.ToArray();
			}
		}

		private static Guid IssueId(ChatInfo chatInfo)
		{
			// Throws both when chatInfo is null and when it has no issue.
			return chatInfo?.IssueId ?? throw new RestartChatException("No chat issue is open");
		}

		private async Task<T> Post<T>(string path, ChatInfo chatInfo, object body, CancellationToken? cancellationToken = null)
		{
			return await Read<T>(executor.PostTo(path).WithJsonBody(body), chatInfo, cancellationToken);
		}

		private static async Task<T> Read<T>(HttpRequestBuilder request, ChatInfo chatInfo, CancellationToken? cancellationToken)
		{
			using (var response = await Send(request, chatInfo, cancellationToken))
			{
				var text = await response.ReadContentAsStringAsync();
				// An empty body gives default(T): null for classes, and false for
				// IsTechnicianIsTyping.
				return string.IsNullOrEmpty(text) ? default(T) : JsonSerializer.Deserialize<T>(text);
			}
		}

		/// <summary>
		/// The chat's access token goes with every call; an answer other than OK is turned into the
		/// exception the chat client expects for it.
		/// </summary>
		private static async Task<ElbaHttpResponse> Send(HttpRequestBuilder request, ChatInfo chatInfo, CancellationToken? cancellationToken)
		{
			if (!string.IsNullOrEmpty(chatInfo?.AccessToken))
				request.WithHeader("Authorization", "Bearer " + chatInfo.AccessToken);
			var response = await request.GetResponseAsync(cancellationToken);
			// Only 200 counts as success; any other status, even another 2xx one, takes the error
			// path.
			if (response.StatusCode == HttpStatusCode.OK)
				return response;

			ChatErrorResponse error;
			using (response)
			{
				var text = await response.ReadContentAsStringAsync();
				try
				{
					// A body that parses to null gives an empty error, and a body that is not JSON
					// becomes the message itself.
					error = JsonSerializer.Deserialize<ChatErrorResponse>(text) ?? new ChatErrorResponse();
				}
				catch (Exception)
				{
					error = new ChatErrorResponse { ErrorMessages = new[] { text } };
				}
			}

			// The messages are joined with spaces; when there are none, the status name is used
			// instead, for example InternalServerError for 500.
			var message = string.Join(" ", error.ErrorMessages ?? new[] { response.StatusCode.ToString() });
			switch (error.ErrorStatus)
			{
				case IssueClosedStatus:
				case IssueNotFoundStatus:
					throw new RestartChatException(message);
				case MessageIdExistsStatus:
					throw new ChangeChatMessageIdException(message);
				default:
					// Any other error status, including none, is kept on the exception for the
					// caller.
					throw new ChatWebException(message) { ErrorStatus = error.ErrorStatus };
			}
		}
	}
}
