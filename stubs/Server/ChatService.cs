// Stand-in for the support chat service the app reaches under Chat/ on its server: issues, messages, files, names, ratings, typing and technicians, in memory; technicians act only through test-only calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
	public partial class ServerState
	{
		public ChatStore Chat { get; } = new ChatStore();
	}

	/// <summary>A technician of the support service.</summary>
	public class ChatTechnician
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
	}

	/// <summary>One message as the chat service sends it: the type's name and its content (text, or JSON for files and events).</summary>
	public class ChatMessage
	{
		public Guid Id { get; set; }
		public DateTime CreationTime { get; set; }
		public string MessageType { get; set; }
		public string Content { get; set; }
	}

	/// <summary>One conversation of a user with support; closed by a technician, after which the user may rate it.</summary>
	public class ChatIssue
	{
		public Guid Id { get; set; }
		public Guid? UserId { get; set; }
		public string UserName { get; set; }
		public bool Closed { get; set; }
		public ChatTechnician Technician { get; set; }
		public bool TechnicianTyping { get; set; }
		/// <summary>The typing state the app was last told.</summary>
		public bool TypingAnswered { get; set; }
		public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
		public List<ChatMessage> Messages { get; } = new List<ChatMessage>();
		public List<int> Ratings { get; } = new List<int>();

		/// <summary>Completes when the issue changes (a message, typing, closing): the app's waiting polls then answer.</summary>
		[JsonIgnore]
		public TaskCompletionSource<bool> Changed { get; private set; } = NewSignal();

		public void Touch()
		{
			var old = Changed;
			Changed = NewSignal();
			old.TrySetResult(true);
		}

		private static TaskCompletionSource<bool> NewSignal() => new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

		public ChatMessage Add(string type, string content, Guid? id = null)
		{
			var message = new ChatMessage { Id = id ?? Guid.NewGuid(), CreationTime = DateTime.Now, MessageType = type, Content = content };
			Messages.Add(message);
			Touch();
			return message;
		}

		/// <summary>The messages after the one with that id (all of them for none or an unknown id).</summary>
		public ChatMessage[] After(Guid? lastReceived)
		{
			var index = lastReceived == null ? -1 : Messages.FindIndex(m => m.Id == lastReceived);
			return Messages.Skip(index + 1).ToArray();
		}
	}

	public class ChatFile
	{
		public string Name { get; set; }
		public byte[] Bytes { get; set; }
	}

	/// <summary>Everything the chat service holds: users' access tokens, issues, uploaded files and the technicians on duty.</summary>
	public class ChatStore
	{
		public Dictionary<string, Guid> UsersByToken { get; } = new Dictionary<string, Guid>();
		public List<ChatIssue> Issues { get; } = new List<ChatIssue>();
		public Dictionary<string, ChatFile> Files { get; } = new Dictionary<string, ChatFile>();
		public List<ChatTechnician> OnDuty { get; } = new List<ChatTechnician>();

		/// <summary>The chat access token of the user (MobileGetPortalId/Get hands it to the app); the same for every call.</summary>
		public string TokenOf(Guid userId)
		{
			var token = UsersByToken.FirstOrDefault(x => x.Value == userId).Key;
			if (token == null)
				UsersByToken[token = "chat-" + Guid.NewGuid().ToString("N")] = userId;
			return token;
		}

		public ChatIssue OpenIssueOf(Guid userId)
		{
			return Issues.LastOrDefault(x => x.UserId == userId && !x.Closed);
		}
	}

	public sealed partial class BackendServer
	{
		private const string ChatPrefix = "/Chat/";
		private static readonly TimeSpan ChatPollTime = TimeSpan.FromSeconds(25);
		private int waitingPolls;

		/// <summary>
		/// Chat polls (messages, technician typing) the server holds until something changes, as the chat service does: the
		/// app waits on them without being busy.
		/// </summary>
		public int WaitingPolls => Volatile.Read(ref waitingPolls);

		/// <summary>An answer of the chat service: JSON, or an error status with its errorStatus.</summary>
		private sealed class ChatAnswer
		{
			public int Status = 200;
			public object Body;
			public ChatIssue WaitOn;
		}

		private static ChatAnswer ChatError(int status, string errorStatus, string message)
		{
			return new ChatAnswer { Status = status, Body = new { errorStatus, errorMessages = new[] { message } } };
		}

		/// <summary>Serves Chat/... (each a POST of JSON but the upload and File); polls wait for a change of their issue.</summary>
		private async Task ServeChatAsync(HttpContext context)
		{
			var request = context.Request;
			var name = request.Path.Value.Substring(ChatPrefix.Length).Trim('/');
			var token = request.Headers["Authorization"].ToString().Replace("Bearer ", "");
			ChatFile upload = null;
			JObject body = null;
			if (name == "UploadFile")
			{
				var form = await request.ReadFormAsync();
				var file = form.Files.FirstOrDefault();
				using (var memory = new MemoryStream())
				{
					if (file != null)
						await file.CopyToAsync(memory);
					upload = new ChatFile { Name = request.Query["fileName"].ToString(), Bytes = memory.ToArray() };
				}
			}
			else if (request.Method == "POST")
			{
				var text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
				body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
			}
			if (name == "File")
			{
				ChatFile file;
				lock (State)
					State.Chat.Files.TryGetValue(request.Query["link"].ToString(), out file);
				await WriteAnswerAsync(context, file == null ? 404 : 200, file?.Bytes, name);
				return;
			}
			ChatAnswer answer;
			lock (State)
				answer = Chat(name, token, body, upload, false);
			if (answer.WaitOn != null)
			{
				Task changed;
				lock (State)
					changed = answer.WaitOn.Changed.Task;
				Interlocked.Increment(ref waitingPolls);
				try
				{
					using (var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, app.Lifetime.ApplicationStopping))
						await Task.WhenAny(changed, Task.Delay(ChatPollTime, stop.Token));
				}
				finally
				{
					Interlocked.Decrement(ref waitingPolls);
				}
				if (context.RequestAborted.IsCancellationRequested)
					return;
				lock (State)
					answer = Chat(name, token, body, upload, true);
			}
			await WriteAnswerAsync(context, answer.Status, answer.Body == null ? null : Encoding.UTF8.GetBytes(Json.Serialize(answer.Body)), name);
		}

		private async Task WriteAnswerAsync(HttpContext context, int status, byte[] bytes, string what)
		{
			context.Response.StatusCode = status;
			if (bytes != null)
			{
				context.Response.ContentType = what == "File" || what.Contains('.') ? "application/octet-stream" : "application/json; charset=utf-8";
				await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
			}
			log?.WriteLine(context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> " + status);
		}

		/// <summary>One call of the chat service; a poll with nothing new (and waited false) asks to wait on its issue.</summary>
		private ChatAnswer Chat(string name, string token, JObject body, ChatFile upload, bool waited)
		{
			var chat = State.Chat;
			Guid? userId = token.Length > 0 && chat.UsersByToken.TryGetValue(token, out var known) ? known : (Guid?)null;
			if (name == "Connect")
			{
				var issue = new ChatIssue { Id = Guid.NewGuid(), UserId = userId, Parameters = body["additionalParameters"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>() };
				chat.Issues.Add(issue);
				issue.Add("UserConnected", "");
				return new ChatAnswer { Body = new { issueId = issue.Id, driveUserId = userId ?? Guid.Empty } };
			}
			if (name == "Issues")
			{
				var mine = chat.Issues.Where(x => userId != null && x.UserId == userId).ToArray();
				var open = mine.LastOrDefault(x => !x.Closed);
				return new ChatAnswer
				{
					Body = new
					{
						Topic = "mobile",
						IsUserAuthenticated = userId != null,
						ClosedIssuesId = mine.Where(x => x.Closed).Select(x => x.Id).ToArray(),
						OpenIssueExists = open != null,
						OpenIssueId = open?.Id,
						IsIssueInQueue = open != null && open.Technician == null,
						IssueStatus = open == null ? null : open.Technician != null ? "Assigned" : "Offline"
					}
				};
			}
			if (name == "TopicInfo")
				return new ChatAnswer { Body = new { availableTechnicianCount = chat.OnDuty.Count, topicName = "mobile", isChatAvailableNow = chat.OnDuty.Count > 0 } };
			if (name == "UploadFile")
			{
				var link = "chat-files/" + Guid.NewGuid().ToString("N") + "/" + upload.Name;
				chat.Files[link] = upload;
				return new ChatAnswer { Body = new { FileUrl = link, OriginalFileName = upload.Name } };
			}
			if (name == "ManyIssuesMessages")
			{
				var ids = body["issuesIds"]?.ToObject<Guid[]>() ?? new Guid[0];
				return new ChatAnswer { Body = new { messages = chat.Issues.Where(x => ids.Contains(x.Id)).SelectMany(x => x.Messages).ToArray().Select(Wire) } };
			}

			var issueId = body?["issueId"]?.ToObject<Guid>();
			var target = chat.Issues.FirstOrDefault(x => x.Id == issueId);
			if (target == null)
				return ChatError(400, "IssueNotFound", "Обращение не найдено");
			switch (name)
			{
				case "IssueStatus":
					return new ChatAnswer { Body = target.Technician != null || chat.OnDuty.Count > 0 ? "Assigned" : "Offline" };
				case "Messages":
					var news = target.After(body["lastReceivedMessageId"]?.ToObject<Guid?>());
					if (news.Length == 0 && !target.Closed && !waited)
						return new ChatAnswer { WaitOn = target };
					return new ChatAnswer { Body = new { messages = news.Select(Wire) } };
				case "IsTyping":
					if (target.TechnicianTyping == target.TypingAnswered && !target.Closed && !waited)
						return new ChatAnswer { WaitOn = target };
					target.TypingAnswered = target.TechnicianTyping;
					return new ChatAnswer { Body = target.TechnicianTyping };
				case "SendRating":
					target.Ratings.Add(body["value"].ToObject<int>());
					return new ChatAnswer();
			}
			if (target.Closed)
				return ChatError(400, "IssueClosed", "Обращение закрыто");
			var id = body["newMessageId"]?.ToObject<Guid>();
			if (id != null && target.Messages.Any(x => x.Id == id))
				return ChatError(400, "MessageIdExists", "Сообщение с таким идентификатором уже есть");
			switch (name)
			{
				case "SetName":
					target.UserName = body["name"]?.ToString();
					target.Add("UserSetName", target.UserName);
					return new ChatAnswer();
				case "SendMessage":
					target.Add("UserMessage", body["newMessage"]?.ToString(), id);
					return new ChatAnswer();
				case "SendFile":
					var link = body["fileLink"]?.ToString();
					if (link == null || !chat.Files.TryGetValue(link, out var file))
						return ChatError(400, "FileNotFound", "Файл не найден");
					target.Add("UserFile", Json.Serialize(new { FileLink = link, FileSize = file.Bytes.Length, OriginalFileName = body["originalFileName"]?.ToString() }), id);
					return new ChatAnswer();
			}
			return ChatError(404, null, "Нет метода " + name);
		}

		private static object Wire(ChatMessage message)
		{
			return new { id = message.Id, creationTime = message.CreationTime, messageType = message.MessageType, content = message.Content };
		}

		// ---- Test-only calls: the technicians' side of the chat. ----

		/// <summary>Puts a technician on duty; the chat then counts one more available.</summary>
		public ChatTechnician AddTechnician(string name, string surname = null)
		{
			lock (State)
			{
				var technician = new ChatTechnician { Id = Guid.NewGuid(), Name = name, Surname = surname };
				State.Chat.OnDuty.Add(technician);
				return technician;
			}
		}

		private ChatIssue RequireOpenIssue(string email)
		{
			return State.Chat.OpenIssueOf(State.RequireAccount(email).UserId) ?? throw new ApiException(404, null, "no open chat issue of " + email);
		}

		/// <summary>
		/// A technician answers the account's open issue: the first technician on duty joins it (a TechnicianConnected
		/// event) unless one has, then the message; typing stops.
		/// </summary>
		public void AnswerChat(string email, string text)
		{
			lock (State)
			{
				var issue = RequireOpenIssue(email);
				if (issue.Technician == null)
				{
					issue.Technician = State.Chat.OnDuty.FirstOrDefault() ?? throw new ApiException(409, null, "no technician on duty");
					issue.Add("TechnicianConnected", Json.Serialize(new { issue.Technician.Id, issue.Technician.Name, issue.Technician.Surname, PhotoLink = (string)null }));
				}
				issue.TechnicianTyping = false;
				issue.Add("TechnicianMessage", text);
			}
		}

		/// <summary>The technician of the account's open issue starts or stops typing.</summary>
		public void SetTechnicianTyping(string email, bool typing)
		{
			lock (State)
			{
				var issue = RequireOpenIssue(email);
				issue.TechnicianTyping = typing;
				issue.Touch();
			}
		}

		/// <summary>The technician closes the account's open issue (the app then asks for a rating).</summary>
		public void CloseChatIssue(string email)
		{
			lock (State)
			{
				var issue = RequireOpenIssue(email);
				issue.Add("IssueClosed", "");
				issue.Closed = true;
			}
		}

		/// <summary>The account's issues, oldest first.</summary>
		public ChatIssue[] GetChatIssues(string email)
		{
			lock (State)
			{
				var userId = State.RequireAccount(email).UserId;
				return State.Chat.Issues.Where(x => x.UserId == userId).ToArray();
			}
		}

		/// <summary>/stub/chat/technicians?name=, /stub/chat/{email}/answer?text=, /typing?on=, /close; GET /stub/chat/{email}: the issues.</summary>
		private object ChatAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 2 && segments[1] == "technicians" && method == "POST")
				return AddTechnician(call.Query("name"), call.Query("surname"));
			if (segments.Length == 2 && method == "GET")
				return GetChatIssues(segments[1]);
			if (segments.Length == 3 && method == "POST")
			{
				switch (segments[2])
				{
					case "answer":
						AnswerChat(segments[1], call.Query("text"));
						return null;
					case "typing":
						SetTechnicianTyping(segments[1], call.QueryBool("on"));
						return null;
					case "close":
						CloseChatIssue(segments[1]);
						return null;
				}
			}
			throw new ApiException(404, null);
		}
	}
}
