// Stand-in for the app's backend server: accounts, remember-token sessions, devices and second-factor sagas.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.AccessControl;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace StubServer
{
	/// <summary>
	/// One user with its abonent. Registration creates it with one organization; a demo account
	/// has no e-mail and no password, so it cannot log in again.
	/// </summary>
	public class Account
	{
		public Guid UserId { get; set; }
		public Guid AbonentId { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public bool Demo { get; set; }
		public MobileUserType UserType { get; set; }
		public MobileTwoFactorAuthenticationType SecondFactor { get; set; }
		public List<Guid> OrganizationIds { get; } = new List<Guid>();

		/// <summary>Devices that sent push settings, by hardware id.</summary>
		public Dictionary<string, Device> Devices { get; } = new Dictionary<string, Device>();

		/// <summary>Hardware ids of the devices that confirm logins by push.</summary>
		public List<string> PushAuthDevices { get; } = new List<string>();

		/// <summary>The device with this hardware id, added when the account has none yet.</summary>
		public Device DeviceOf(string hardwareId)
		{
			if (!Devices.TryGetValue(hardwareId, out var device))
				Devices[hardwareId] = device = new Device { HardwareId = hardwareId };
			return device;
		}
	}

	public class Device
	{
		public string HardwareId { get; set; }
		public string RegistrationId { get; set; }
		public string Name { get; set; }
		public string SecondName { get; set; }
		public MobilePushNotificationType TypesToSend { get; set; }
	}

	public enum SagaKind
	{
		Sms,
		Push
	}

	public enum SagaState
	{
		Pending,
		Approved,
		Rejected
	}

	/// <summary>
	/// A login waiting for its second factor: an SMS code, or an answer from a trusted device.
	/// </summary>
	public class Saga
	{
		public string Token { get; set; }
		public SagaKind Kind { get; set; }
		public SagaState State { get; set; }
		public Account Account { get; set; }
		public string SmsCode { get; set; }
		public DateTime Started { get; set; }
	}

	/// <summary>
	/// Accounts by e-mail, sessions by remember token and the sagas of logins in progress.
	/// </summary>
	public class Accounts
	{
		private readonly List<Account> accounts = new List<Account>();
		private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
		private readonly Dictionary<string, Saga> sagas = new Dictionary<string, Saga>();

		public IReadOnlyList<Account> All => accounts;

		public Account Find(string email)
		{
			var key = Normalize(email);
			if (key.Length == 0)
				return null;
			return accounts.FirstOrDefault(x => x.Email != null && Normalize(x.Email) == key);
		}

		public Account FindByUser(Guid userId)
		{
			return accounts.FirstOrDefault(x => x.UserId == userId);
		}

		public Account Create(string email, string password, bool demo)
		{
			var account = new Account
			{
				UserId = Guid.NewGuid(),
				AbonentId = Guid.NewGuid(),
				Email = email == null ? null : email.Trim(),
				Password = password,
				Demo = demo,
				UserType = MobileUserType.Main,
				SecondFactor = MobileTwoFactorAuthenticationType.None
			};
			accounts.Add(account);
			return account;
		}

		/// <summary>
		/// Issues a new remember token for the account; the app sends it back in the abonent_info
		/// cookie.
		/// </summary>
		public MobileSession OpenSession(Account account)
		{
			var token = NewToken();
			sessions[token] = account;
			return new MobileSession
			{
				AbonentId = account.AbonentId,
				UserId = account.UserId,
				OrganizationId = account.OrganizationIds.Count > 0 ? account.OrganizationIds[0] : (Guid?)null,
				RememberToken = token
			};
		}

		/// <summary>The account is gone, as deleting it on the web leaves it: its sessions answer 403 from now on.</summary>
		public void Delete(Account account)
		{
			accounts.Remove(account);
			foreach (var token in sessions.Where(x => x.Value == account).Select(x => x.Key).ToArray())
				sessions.Remove(token);
		}

		public Account BySession(string rememberToken)
		{
			if (string.IsNullOrEmpty(rememberToken))
				return null;
			return sessions.TryGetValue(rememberToken, out var account) ? account : null;
		}

		public Saga StartSaga(Account account, SagaKind kind)
		{
			var saga = new Saga
			{
				Token = NewToken(),
				Kind = kind,
				State = SagaState.Pending,
				Account = account,
				SmsCode = kind == SagaKind.Sms ? NewSmsCode() : null,
				Started = DateTime.Now
			};
			sagas[saga.Token] = saga;
			return saga;
		}

		public Saga FindSaga(string token)
		{
			if (string.IsNullOrEmpty(token))
				return null;
			return sagas.TryGetValue(token, out var saga) ? saga : null;
		}

		public void EndSaga(Saga saga)
		{
			sagas.Remove(saga.Token);
		}

		/// <summary>The newest pending saga of this kind for the account, or null.</summary>
		public Saga LatestPending(Account account, SagaKind kind)
		{
			return sagas.Values
				.Where(x => x.Account == account && x.Kind == kind && x.State == SagaState.Pending)
				.OrderByDescending(x => x.Started)
				.FirstOrDefault();
		}

		/// <summary>
		/// Names of the account's push-confirming devices other than the one logging in.
		/// </summary>
		public string[] OtherPhonesNames(Account account, string deviceHardwareId)
		{
			return account.PushAuthDevices
				.Where(x => x != deviceHardwareId)
				.Select(x => account.Devices.TryGetValue(x, out var device) && !string.IsNullOrEmpty(device.Name) ? device.Name : x)
				.ToArray();
		}

		public static string NewSmsCode()
		{
			return RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
		}

		private static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		private static string Normalize(string email)
		{
			return (email ?? "").Replace(" ", "").Trim().ToLowerInvariant();
		}
	}
}
