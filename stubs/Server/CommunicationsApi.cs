// Stand-in for the app's backend server: letters from the tax office and funds (made by a test-only call, read, printed and decrypted by a DSS saga), the support chat's portal id, and the actions the server asks of the app's local database.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;

namespace StubServer
{
	public partial class ServerState
	{
		/// <summary>Letter attachments by content id: the letter they belong to and their printout.</summary>
		public Dictionary<Guid, (Guid LetterId, Printout Printout)> LetterAttachments { get; } = new Dictionary<Guid, (Guid, Printout)>();

		/// <summary>The texts of encrypted letters, until a DSS saga decrypts them.</summary>
		public Dictionary<Guid, string> EncryptedLetterTexts { get; } = new Dictionary<Guid, string>();

		/// <summary>What the server asks of each user's local database (LocalDatabaseAction), until the app has done it.</summary>
		public Dictionary<Guid, LocalDatabaseAction> DatabaseActions { get; } = new Dictionary<Guid, LocalDatabaseAction>();

		/// <summary>Database files the app uploaded.</summary>
		public List<UploadedDatabase> UploadedDatabases { get; } = new List<UploadedDatabase>();
	}

	/// <summary>The app's LocalDatabaseAction, by number.</summary>
	public enum LocalDatabaseAction
	{
		None,
		DowngradeDatabase,
		AnalyticsDatabase,
		CollectDatabaseForAnalytics
	}

	public class UploadedDatabase
	{
		public Guid UserId { get; set; }
		public string Name { get; set; }
		public byte[] Bytes { get; set; }
	}

	/// <summary>A letter a test makes: from a tax office (or a fund), with attachments (each printed on as many pages as given), encrypted or not.</summary>
	public class LetterSpec
	{
		public string FundName { get; set; } = "ИФНС России № 1";
		public MobileFundType FundType { get; set; }
		public string Subject { get; set; }
		public string Text { get; set; }
		public DateTime? Date { get; set; }
		public bool IsDemand { get; set; }
		public bool Encrypted { get; set; }
		public LetterAttachmentSpec[] Attachments { get; set; } = new LetterAttachmentSpec[0];
	}

	public class LetterAttachmentSpec
	{
		public string Name { get; set; }
		public int Pages { get; set; } = 1;
	}

	public static class CommunicationsApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			// The chat service's access token of the user.
			Get("MobileGetPortalId/Get", c =>
			{
				var account = c.RequireAccount();
				return new MobileGetPortalIdResult { AccessToken = c.State.Chat.TokenOf(account.UserId), AuthSid = account.UserId.ToString("N") };
			});

			// Letter attachments: the stored file, and its printout through the printing's calls.
			Get("MobileLetterAttachment/GetFile", c => c.State.Printing.File(Attachment(c, c.QueryGuid("id")).Key) ?? throw new ApiException(404, null));
			Post("MobileLetterAttachment/BeginPrint", c => c.State.Printing.Begin(Attachment(c, c.QueryGuid("attachmentId")).Value.Printout));
			Get("MobileLetterAttachment/GetPrintResult", PrintingApi.PrintResult);
			Get("MobileLetterAttachment/GetPrintedImage", PrintingApi.PrintedImage);

			// Decrypting letters: a DSS saga that decrypts the organization's encrypted letters once signed.
			Post("MobileDssDecryptLetters/BeginDecryptLettersWithSameCertificate", BeginDecryptLetters);
			Get("MobileDssDecryptLetters/GetDecryptionStatus", c =>
			{
				var organization = c.Organization();
				Letter(c, c.QueryGuid("currentLetterId"));
				return c.State.DssSagas.Find(organization.Id, c.QueryGuid("dssSagaId")).Status();
			});
		}

		private static MobileLetter Letter(Call c, Guid id)
		{
			var letter = c.State.Entities.Letters.Find(c.Organization().Id, id);
			return letter == null || letter.Deleted ? throw new ApiException(404, null) : letter;
		}

		/// <summary>An attachment of a letter of the active organization; else 404.</summary>
		private static KeyValuePair<Guid, (Guid LetterId, Printout Printout)> Attachment(Call c, Guid contentId)
		{
			if (!c.State.LetterAttachments.TryGetValue(contentId, out var attachment))
				throw new ApiException(404, null);
			Letter(c, attachment.LetterId);
			return new KeyValuePair<Guid, (Guid, Printout)>(contentId, attachment);
		}

		/// <summary>
		/// The organization's running decryption saga, else a new one; without a cloud certificate the step says it is
		/// not found. Signing it decrypts every encrypted letter of the organization.
		/// </summary>
		private static object BeginDecryptLetters(Call c)
		{
			var organization = c.Organization();
			var letter = Letter(c, c.QueryGuid("currentLetterId"));
			var sagas = c.State.DssSagas;
			var dcType = letter.FundType == MobileFundType.Pfr ? MobileDCType.PfrLetter : MobileDCType.IfnsLetter;
			if (c.State.Reporting.CertificateOf(organization.Id) != MobileCertificateType.Dss)
				return new MobileBeginDssOperationResult { Status = new MobileDssOperationStatus { Step = MobileDssSagaStep.CloudCertificateNotFoundError } };
			var state = c.State;
			var saga = sagas.Running(organization.Id, dcType, "letters") ?? sagas.Start(organization.Id, dcType, "letters", "Сертификат " + organization.Data.Inn, _ =>
			{
				foreach (var encrypted in state.Entities.Letters.All(organization.Id).Where(x => x.IsEncrypted && !x.Deleted).ToArray())
				{
					encrypted.IsEncrypted = false;
					encrypted.Text = state.EncryptedLetterTexts.TryGetValue(encrypted.Id, out var text) ? text : encrypted.Text;
					state.Entities.Letters.Save(organization.Id, encrypted);
				}
			});
			return saga.BeginResult();
		}

		/// <summary>The action asked of the caller's local database.</summary>
		public static object GetLocalDatabaseAction(Call c)
		{
			return c.State.DatabaseActions.TryGetValue(c.RequireAccount().UserId, out var action) ? action : LocalDatabaseAction.None;
		}

		/// <summary>The app dropped its database as asked: nothing more is asked.</summary>
		public static object DatabaseActionExecuted(Call c)
		{
			c.State.DatabaseActions.Remove(c.RequireAccount().UserId);
			return null;
		}

		/// <summary>The app's database file (multipart, its name in Base64) is kept; the action that asked for it is done.</summary>
		public static object UploadDatabase(Call c)
		{
			var account = c.RequireAccount();
			foreach (var file in DocumentsApi.Files(c))
				c.State.UploadedDatabases.Add(new UploadedDatabase { UserId = account.UserId, Name = file.Name, Bytes = file.Bytes });
			if (c.State.DatabaseActions.TryGetValue(account.UserId, out var action) && action != LocalDatabaseAction.DowngradeDatabase)
				c.State.DatabaseActions.Remove(account.UserId);
			return null;
		}
	}

	public sealed partial class BackendServer
	{
		/// <summary>
		/// A letter from a tax office or fund arrives for the organization: the app gets it with its next sync. Its
		/// attachments are PDFs naming them; an encrypted letter comes without its text until decrypted.
		/// </summary>
		public Guid AddLetter(Guid organizationId, LetterSpec spec)
		{
			lock (State)
			{
				var organization = State.Organizations.Find(organizationId) ?? throw new ApiException(404, null);
				var letterId = Guid.NewGuid();
				var attachments = new List<MobileLetterAttachment>();
				foreach (var attachment in spec.Attachments ?? new LetterAttachmentSpec[0])
				{
					var printout = new Printout(attachment.Name, Math.Max(1, attachment.Pages) * Printout.LinesPerPage);
					var contentId = State.Printing.Store(attachment.Name, Printing.Pdf(printout, false, false).Bytes);
					State.LetterAttachments[contentId] = (letterId, printout);
					attachments.Add(new MobileLetterAttachment { ContentId = contentId, Name = attachment.Name });
				}
				var letter = new MobileLetter
				{
					Id = letterId,
					OrganizationId = organization.Id,
					Created = DateTime.Now,
					Date = spec.Date ?? DateTime.Now,
					Subject = spec.Subject,
					Text = spec.Encrypted ? null : spec.Text,
					FundName = spec.FundName,
					FundType = spec.FundType,
					Status = MobileLetterViewStatus.Delivered,
					IsIncoming = true,
					IsDemand = spec.IsDemand,
					IsEncrypted = spec.Encrypted,
					LetterAttachments = attachments.ToArray()
				};
				if (spec.Encrypted)
					State.EncryptedLetterTexts[letter.Id] = spec.Text;
				State.Entities.Letters.Save(organization.Id, letter);
				return letter.Id;
			}
		}

		/// <summary>The organization's letters as the server holds them (read, decrypted ...).</summary>
		public MobileLetter[] GetLetters(Guid organizationId)
		{
			lock (State)
				return State.Entities.Letters.All(organizationId).Select(Json.Copy).ToArray();
		}

		/// <summary>What the server asks of the account's local database on the app's next sync.</summary>
		public void SetDatabaseAction(string email, LocalDatabaseAction action)
		{
			lock (State)
				State.DatabaseActions[State.RequireAccount(email).UserId] = action;
		}

		/// <summary>The database files the account's app uploaded.</summary>
		public UploadedDatabase[] GetUploadedDatabases(string email)
		{
			lock (State)
			{
				var userId = State.RequireAccount(email).UserId;
				return State.UploadedDatabases.Where(x => x.UserId == userId).ToArray();
			}
		}

		/// <summary>POST /stub/letters/{organizationId} with a LetterSpec as JSON; GET /stub/letters/{organizationId}.</summary>
		private object LettersAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 2 && Guid.TryParse(segments[1], out var organizationId))
			{
				if (method == "POST")
					return AddLetter(organizationId, call.Body<LetterSpec>() ?? new LetterSpec());
				if (method == "GET")
					return GetLetters(organizationId);
			}
			throw new ApiException(404, null);
		}

		/// <summary>POST /stub/database/{email}/action?value=DowngradeDatabase; GET /stub/database/{email}/uploads (names and sizes).</summary>
		private object DatabaseAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 3 && method == "POST" && segments[2] == "action")
			{
				SetDatabaseAction(segments[1], Parse<LocalDatabaseAction>(call.Query("value")));
				return null;
			}
			if (segments.Length == 3 && method == "GET" && segments[2] == "uploads")
				return GetUploadedDatabases(segments[1]).Select(x => new { x.Name, Size = x.Bytes.Length }).ToArray();
			throw new ApiException(404, null);
		}
	}
}
