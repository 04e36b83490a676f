// Stand-in for the app's backend server: the host, the request dispatch and the in-process API for tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace StubServer
{
	public static class Program
	{
		public const int DefaultPort = 5380;

		/// <summary>
		/// Runs the server until Ctrl+C or SIGTERM. Arguments: --port N (default 5380).
		/// </summary>
		public static int Main(string[] args)
		{
			var port = DefaultPort;
			for (var i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out var value))
					port = value;
			}
			using (var server = BackendServer.Start(port, Console.Out))
			{
				Console.WriteLine("Listening on " + server.BaseUrl + " (Ctrl+C or SIGTERM to stop)");
				server.WaitForShutdownAsync().GetAwaiter().GetResult();
			}
			return 0;
		}
	}

	/// <summary>
	/// The server, in memory for its lifetime. Mobile calls go to /PublicInterface/Mobile/{path} as
	/// the app's transport builds them; test-only calls go to /stub/... and have the same C#
	/// methods here.
	/// </summary>
	public sealed partial class BackendServer : IDisposable
	{
		public const string MobilePrefix = "/PublicInterface/Mobile/";
		public const string AdminPrefix = "/stub/";

		private readonly WebApplication app;
		private readonly TextWriter log;
		private readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Test-only calls of the other areas, by the first segment after /stub/.</summary>
		private readonly Dictionary<string, Func<string, string[], Call, object>> adminRoutes = new Dictionary<string, Func<string, string[], Call, object>>(StringComparer.OrdinalIgnoreCase);
		private readonly ConcurrentDictionary<string, TaskCompletionSource<bool>> held = new ConcurrentDictionary<string, TaskCompletionSource<bool>>(StringComparer.OrdinalIgnoreCase);

		public ServerState State { get; } = new ServerState();

		/// <summary>The port the server listens on (the one picked by the system when started with 0).</summary>
		public int Port { get; private set; }

		public string BaseUrl => "http://127.0.0.1:" + Port;

		private BackendServer(int port, TextWriter log)
		{
			this.log = log;
			MobileApi.Map(routes);
			OneTimeTokenApi.Map(routes);
			RequisitesApi.Map(routes);
			MoneyApi.Map(routes);
			adminRoutes["account-deletion"] = MoneySettingsAdmin;
			ContractorsApi.Map(routes);
			adminRoutes["registry"] = RegistryAdmin;
			PrintingApi.Map(routes);
			ReportingApi.Map(routes);
			adminRoutes["reporting"] = ReportingAdmin;
			DocumentsApi.Map(routes);
			adminRoutes["documents"] = DocumentsAdmin;
			adminRoutes["dss-sagas"] = DssSagasAdmin;
			adminRoutes["planned-payments"] = PlannedPaymentsAdmin;
			CommunicationsApi.Map(routes);
			adminRoutes["chat"] = ChatAdmin;
			adminRoutes["letters"] = LettersAdmin;
			adminRoutes["database"] = DatabaseAdmin;
			var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.WebHost.UseKestrelCore().ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
			app = builder.Build();
			app.Use(ServeOutsideServicesAsync);
			app.Run(HandleAsync);
		}

		/// <summary>
		/// Starts listening on 127.0.0.1:port (0 picks a free port) and returns once requests are
		/// accepted. Give a writer to see one line per request.
		/// </summary>
		public static BackendServer Start(int port = Program.DefaultPort, TextWriter log = null)
		{
			var server = new BackendServer(port, log);
			server.app.StartAsync().GetAwaiter().GetResult();
			var address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
			server.Port = new Uri(address).Port;
			return server;
		}

		/// <summary>Completes when the server is stopped (by StopAsync, Dispose, Ctrl+C or SIGTERM).</summary>
		public Task WaitForShutdownAsync()
		{
			return app.WaitForShutdownAsync();
		}

		public Task StopAsync()
		{
			return app.StopAsync();
		}

		public void Dispose()
		{
			foreach (var path in held.Keys.ToArray())
				ReleaseCalls(path);
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
		}

		private async Task HandleAsync(HttpContext context)
		{
			var request = context.Request;
			var path = request.Path.Value ?? "";
			byte[] body;
			using (var buffer = new MemoryStream())
			{
				await request.Body.CopyToAsync(buffer);
				body = buffer.ToArray();
			}
			var mobilePath = path.StartsWith(MobilePrefix, StringComparison.OrdinalIgnoreCase) ? path.Substring(MobilePrefix.Length).Trim('/') : null;
			if (mobilePath != null && held.TryGetValue(mobilePath, out var gate))
				await gate.Task;
			var call = new Call(context, State, body);
			int status;
			object result = null;
			string mobileException = null;
			try
			{
				Func<Call, object> handler;
				if (mobilePath != null && routes.TryGetValue(request.Method + " " + mobilePath, out handler))
				{
					lock (State)
						result = handler(call);
				}
				else if (path.StartsWith(AdminPrefix, StringComparison.OrdinalIgnoreCase))
				{
					result = Admin(request.Method, path.Substring(AdminPrefix.Length).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray(), call);
				}
				else
				{
					throw new ApiException(404, null);
				}
				status = 200;
			}
			catch (ApiException e)
			{
				status = e.Status;
				mobileException = e.UserText;
			}
			catch (Exception e)
			{
				// A body the handler cannot use (bad JSON, a missing part): the app sees a failed call.
				status = 500;
				log?.WriteLine(e.ToString());
			}
			context.Response.StatusCode = status;
			if (mobileException != null)
				context.Response.Headers["X-Mobile-Exception"] = Uri.EscapeDataString(mobileException);
			if (status == 200 && result is ServerFile file)
				await file.WriteTo(context.Response);
			else if (status == 200 && result != null)
			{
				var bytes = Encoding.UTF8.GetBytes(Json.Serialize(result));
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.Headers["X-Content-Length"] = bytes.Length.ToString();
				await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
			}
			log?.WriteLine(request.Method + " " + path + request.QueryString + " -> " + status + (mobileException != null ? " (" + mobileException + ")" : ""));
		}

		// ---- Test-only calls: the only way to turn on a second factor or to set billing paid. ----

		/// <summary>
		/// Sets the account's second factor (None, SMS or Push). For Push, otherDeviceName adds a
		/// trusted device of that name, which the login screen lists.
		/// </summary>
		public void SetSecondFactor(string email, MobileTwoFactorAuthenticationType type, string otherDeviceName = null)
		{
			lock (State)
			{
				var account = State.RequireAccount(email);
				account.SecondFactor = type;
				if (!string.IsNullOrEmpty(otherDeviceName))
				{
					var hardwareId = "other-device-" + Guid.NewGuid().ToString("N");
					account.Devices[hardwareId] = new Device { HardwareId = hardwareId, Name = otherDeviceName };
					account.PushAuthDevices.Add(hardwareId);
				}
			}
		}

		/// <summary>The code of the account's newest pending SMS login, or null.</summary>
		public string GetSmsCode(string email)
		{
			lock (State)
				return State.Accounts.LatestPending(State.RequireAccount(email), SagaKind.Sms)?.SmsCode;
		}

		/// <summary>The saga token of the account's newest pending push login, or null.</summary>
		public string GetPendingPushSaga(string email)
		{
			lock (State)
				return State.Accounts.LatestPending(State.RequireAccount(email), SagaKind.Push)?.Token;
		}

		/// <summary>
		/// Starts a login of the account "from another device": a pending push saga that a logged-in
		/// device of the account can approve or reject. Returns the token and the push message to
		/// deliver to the app (pushType names a MobilePushNotificationType member).
		/// </summary>
		public PushLoginAttempt StartLoginFromAnotherDevice(string email, string pushType = "UserLoginToOrganization")
		{
			lock (State)
			{
				var saga = State.Accounts.StartSaga(State.RequireAccount(email), SagaKind.Push);
				return new PushLoginAttempt { SagaToken = saga.Token, Push = PushMessage.ForLogin(saga.Token, pushType) };
			}
		}

		/// <summary>The saga's state, or null when it is unknown (an SMS saga ends once its code is taken).</summary>
		public SagaState? GetSagaState(string sagaToken)
		{
			lock (State)
				return State.Accounts.FindSaga(sagaToken)?.State;
		}

		/// <summary>Answers a pending push saga as the trusted device would; false when it is not pending.</summary>
		public bool AnswerPushSaga(string sagaToken, bool accessGranted)
		{
			lock (State)
			{
				var saga = State.Accounts.FindSaga(sagaToken);
				if (saga == null || saga.Kind != SagaKind.Push || saga.State != SagaState.Pending)
					return false;
				saga.State = accessGranted ? SagaState.Approved : SagaState.Rejected;
				return true;
			}
		}

		/// <summary>Sets the organization's billing; unpaid resets the tariff.</summary>
		public void SetBilling(Guid organizationId, bool paid, MobileTariffLevel tariffLevel, DateTime? paidTill = null, string tariffName = null)
		{
			lock (State)
			{
				var organization = State.Organizations.Find(organizationId) ?? throw new ApiException(404, null);
				State.Organizations.SetBilling(organization, paid, tariffLevel, paidTill, tariffName);
			}
		}

		/// <summary>Sets what the web fills in the organization's requisites (address, OKVED, tax office, ...), those given only.</summary>
		public void SetRequisites(Guid organizationId, MobileOrganization requisites)
		{
			lock (State)
			{
				var organization = State.Organizations.Find(organizationId) ?? throw new ApiException(404, null);
				State.Organizations.SetWebRequisites(organization, requisites);
			}
		}

		/// <summary>Adds one more organization of the given legal form to the account.</summary>
		public Guid AddOrganization(string email, MobileLegalFormType legalForm)
		{
			lock (State)
				return State.Organizations.Create(State.RequireAccount(email), legalForm).Id;
		}

		/// <summary>
		/// Holds the answers to the mobile call at this path (e.g. "MobileGetUpdates") until ReleaseCalls, as a slow
		/// network would: the app waits for them.
		/// </summary>
		public void HoldCalls(string mobilePath)
		{
			held.TryAdd(mobilePath.Trim('/'), new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously));
		}

		/// <summary>Answers the held calls at this path and lets the next ones through.</summary>
		public void ReleaseCalls(string mobilePath)
		{
			if (held.TryRemove(mobilePath.Trim('/'), out var gate))
				gate.TrySetResult(true);
		}

		/// <summary>All accounts (a demo account has no e-mail), as plain summaries.</summary>
		public AccountSummary[] GetAccounts()
		{
			lock (State)
				return State.Accounts.All.Select(State.Summarize).ToArray();
		}

		public AccountSummary GetAccount(string email)
		{
			lock (State)
				return State.Summarize(State.RequireAccount(email));
		}

		/// <summary>
		/// The /stub/... surface, the same calls over HTTP. Unknown account, saga or organization:
		/// 404.
		/// </summary>
		private object Admin(string method, string[] segments, Call call)
		{
			var get = method == "GET";
			var post = method == "POST";
			var count = segments.Length;
			if (segments[0] == "accounts")
			{
				if (count == 1 && get)
					return GetAccounts();
				var email = count > 1 ? segments[1] : null;
				if (count == 2 && get)
					return GetAccount(email);
				if (count == 3 && post && segments[2] == "second-factor")
				{
					SetSecondFactor(email, Parse<MobileTwoFactorAuthenticationType>(call.Query("type")), call.Query("otherDevice"));
					return GetAccount(email);
				}
				if (count == 3 && get && segments[2] == "sms-code")
					return GetSmsCode(email) ?? throw new ApiException(404, null);
				if (count == 3 && get && segments[2] == "push-saga")
					return GetPendingPushSaga(email) ?? throw new ApiException(404, null);
				if (count == 3 && post && segments[2] == "login-from-another-device")
					return StartLoginFromAnotherDevice(email, call.Query("type") ?? "UserLoginToOrganization");
				if (count == 3 && post && segments[2] == "organizations")
					return AddOrganization(email, Parse<MobileLegalFormType>(call.Query("legalForm")));
			}
			if ((segments[0] == "hold" || segments[0] == "release") && count >= 2 && post)
			{
				var mobilePath = string.Join("/", segments.Skip(1));
				if (segments[0] == "hold")
					HoldCalls(mobilePath);
				else
					ReleaseCalls(mobilePath);
				return null;
			}
			if (segments[0] == "push-sagas" && count >= 2)
			{
				if (count == 2 && get)
					return (GetSagaState(segments[1]) ?? throw new ApiException(404, null)).ToString();
				if (count == 3 && post && segments[2] == "answer")
					return AnswerPushSaga(segments[1], call.QueryBool("accessGranted"));
			}
			if (segments[0] == "organizations" && count == 3 && post && Guid.TryParse(segments[1], out var organizationId))
			{
				if (segments[2] == "billing")
				{
					var paid = call.QueryBool("paid");
					var tariff = call.Query("tariff");
					DateTime.TryParse(call.Query("paidTill"), out var paidTill);
					SetBilling(organizationId, paid,
						tariff == null ? default(MobileTariffLevel) : Parse<MobileTariffLevel>(tariff),
						paidTill == default(DateTime) ? (DateTime?)null : paidTill, call.Query("name"));
					return null;
				}
				if (segments[2] == "requisites")
				{
					SetRequisites(organizationId, call.Body<MobileOrganization>() ?? new MobileOrganization());
					return null;
				}
			}
			if (adminRoutes.TryGetValue(segments[0], out var admin))
				return admin(method, segments, call);
			throw new ApiException(404, null);
		}

		private static T Parse<T>(string value) where T : struct
		{
			if (Enum.TryParse<T>(value, true, out var result))
				return result;
			throw new ApiException(400, null);
		}
	}

	/// <summary>
	/// One request: its query, body, cookie session and active organization.
	/// </summary>
	public class Call
	{
		private readonly HttpContext context;
		private readonly byte[] body;

		public Call(HttpContext context, ServerState state, byte[] body)
		{
			this.context = context;
			this.body = body;
			State = state;
		}

		public ServerState State { get; }

		/// <summary>The address the caller reached the server on, e.g. http://127.0.0.1:5380.</summary>
		public string BaseUrl => context.Request.Scheme + "://" + context.Request.Host;

		public string Query(string name)
		{
			var values = context.Request.Query[name];
			return values.Count == 0 ? null : values[0];
		}

		public bool QueryBool(string name)
		{
			return bool.TryParse(Query(name), out var value) && value;
		}

		public Guid QueryGuid(string name)
		{
			return Guid.TryParse(Query(name), out var value) ? value : throw new ApiException(400, null);
		}

		/// <summary>Every query pair, in the order sent.</summary>
		public IEnumerable<KeyValuePair<string, string>> QueryPairs()
		{
			return context.Request.Query.Select(x => new KeyValuePair<string, string>(x.Key, x.Value.ToString()));
		}

		/// <summary>The body as sent (a multipart upload's parts).</summary>
		public byte[] RawBody => body;
		public string BodyText() => Encoding.UTF8.GetString(body);

		public T Body<T>()
		{
			return Json.Deserialize<T>(Encoding.UTF8.GetString(body));
		}

		/// <summary>The account of the remember token in the abonent_info cookie, or null.</summary>
		public Account Account => State.Accounts.BySession(context.Request.Cookies["abonent_info"]);

		/// <summary>The caller's account; an unknown or missing token answers 403.</summary>
		public Account RequireAccount()
		{
			return Account ?? throw new ApiException(403, null);
		}

		/// <summary>
		/// The organization of the ActiveOrganizationId header (the account's first one when the
		/// header is absent); one that is not the caller's answers 403.
		/// </summary>
		public OrganizationRecord Organization()
		{
			var account = RequireAccount();
			var header = context.Request.Headers["ActiveOrganizationId"].FirstOrDefault();
			Guid id;
			if (string.IsNullOrEmpty(header))
				id = account.OrganizationIds.FirstOrDefault();
			else if (!Guid.TryParse(header, out id))
				throw new ApiException(403, null);
			if (!account.OrganizationIds.Contains(id))
				throw new ApiException(403, null);
			return State.Organizations.Find(id);
		}
	}

	/// <summary>
	/// Ends a request with a status; a user text goes out in X-Mobile-Exception, which the app
	/// shows as an alert.
	/// </summary>
	public class ApiException : Exception
	{
		public ApiException(int status, string userText, string message = null)
			: base(message ?? userText ?? ("HTTP " + status))
		{
			Status = status;
			UserText = userText;
		}

		public int Status { get; }
		public string UserText { get; }
	}

	/// <summary>
	/// JSON as the app writes and reads it: Newtonsoft defaults (PascalCase, enums as numbers).
	/// </summary>
	public static class Json
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static T Deserialize<T>(string text)
		{
			return JsonConvert.DeserializeObject<T>(text);
		}

		public static T Copy<T>(T value)
		{
			return Deserialize<T>(Serialize(value));
		}
	}
}
