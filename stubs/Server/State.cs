// Stand-in for the app's backend server: everything it holds in memory, and the summaries tests read.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace StubServer
{
	/// <summary>
	/// All state of one server. Requests and test-only calls lock it while they run.
	/// </summary>
	public partial class ServerState
	{
		public Accounts Accounts { get; } = new Accounts();
		public Organizations Organizations { get; } = new Organizations();
		public Entities Entities { get; } = new Entities();

		/// <summary>Information events the app sent (app opened, activated, user logged in).</summary>
		public List<MobileLogInformationRequest> InformationEvents { get; } = new List<MobileLogInformationRequest>();

		/// <summary>Install metrics: first opens by metric id with their source, and the later login/registration marks.</summary>
		public Dictionary<Guid, string> FirstOpens { get; } = new Dictionary<Guid, string>();
		public List<string> MetricEvents { get; } = new List<string>();

		public Account RequireAccount(string email)
		{
			return Accounts.Find(email) ?? throw new ApiException(404, null, "no account " + email);
		}

		public AccountSummary Summarize(Account account)
		{
			return new AccountSummary
			{
				Email = account.Email,
				UserId = account.UserId,
				AbonentId = account.AbonentId,
				Demo = account.Demo,
				SecondFactor = account.SecondFactor,
				Organizations = account.OrganizationIds
					.Select(Organizations.Find)
					.Select(x => new OrganizationSummary
					{
						Id = x.Id,
						LegalForm = x.Data.LegalForm,
						Inn = x.Data.Inn,
						Paid = x.Paid,
						TariffLevel = x.TariffLevel
					})
					.ToArray(),
				Devices = account.Devices.Values.Select(x => x.Name ?? x.HardwareId).ToArray(),
				PushAuthDevices = account.PushAuthDevices.ToArray()
			};
		}
	}

	public class AccountSummary
	{
		public string Email { get; set; }
		public Guid UserId { get; set; }
		public Guid AbonentId { get; set; }
		public bool Demo { get; set; }
		public MobileTwoFactorAuthenticationType SecondFactor { get; set; }
		public OrganizationSummary[] Organizations { get; set; }
		public string[] Devices { get; set; }
		public string[] PushAuthDevices { get; set; }
	}

	public class OrganizationSummary
	{
		public Guid Id { get; set; }
		public MobileLegalFormType LegalForm { get; set; }
		public string Inn { get; set; }
		public bool Paid { get; set; }
		public MobileTariffLevel TariffLevel { get; set; }
	}

	public class PushLoginAttempt
	{
		public string SagaToken { get; set; }
		public PushMessage Push { get; set; }
	}

	/// <summary>
	/// A push message as the app's messaging service reads it: the data keys Caption, Text, Type
	/// (the MobilePushNotificationType value as a number) and Data (JSON).
	/// </summary>
	public class PushMessage
	{
		public string Caption { get; set; }
		public string Text { get; set; }
		public string Type { get; set; }
		public string TypeName { get; set; }
		public string Data { get; set; }

		/// <summary>
		/// The request to confirm a login. Type is null when the contracts have no member of that
		/// name.
		/// </summary>
		public static PushMessage ForLogin(string sagaToken, string typeName)
		{
			return new PushMessage
			{
				Caption = "Запрос на вход",
				Text = "Кто-то входит в ваш аккаунт с другого устройства. Это вы?",
				TypeName = typeName,
				Type = Enum.TryParse<MobilePushNotificationType>(typeName, out var type) ? ((int)type).ToString() : null,
				Data = Json.Serialize(new Dictionary<string, string> { { "SagaToken", sagaToken } })
			};
		}

		/// <summary>The message as the key/value data a push carries.</summary>
		public Dictionary<string, string> ToData()
		{
			return new Dictionary<string, string>
			{
				{ "Caption", Caption },
				{ "Text", Text },
				{ "Type", Type },
				{ "Data", Data }
			};
		}
	}
}
