// Stand-in for the app's backend server: the document endpoints beyond save and delete (item hints, images, sharing, e-mail, UPD items, recognition) and the document templates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace StubServer
{
	public partial class ServerState
	{
		public DocumentsData Documents { get; } = new DocumentsData();
	}

	/// <summary>A letter the app asked the server to send with documents attached.</summary>
	public class SentLetter
	{
		public Guid OrganizationId { get; set; }
		public MobileSendDocumentRequest Request { get; set; }
		/// <summary>The attached files, as the renderer printed them.</summary>
		public string[] Attachments { get; set; }
	}

	/// <summary>A document shared by link: the token in the link names it.</summary>
	public class SharedLink
	{
		public Guid OrganizationId { get; set; }
		public Guid DocumentId { get; set; }
		public bool WithQrCode { get; set; }
	}

	/// <summary>
	/// What the server keeps of documents besides their rows: sent letters, shared links, the documents' sent marks,
	/// recognitions, and the templates (Elba's own, from DocumentTemplates.json, given to every organization).
	/// </summary>
	public class DocumentsData
	{
		public List<SentLetter> Letters { get; } = new List<SentLetter>();
		public Dictionary<string, SharedLink> SharedLinks { get; } = new Dictionary<string, SharedLink>();
		public EntityTable<MobileSentDocument> SentDocuments { get; } = new EntityTable<MobileSentDocument>();
		public EntityTable<MobileDocumentRecognitionResult> Recognitions { get; } = new EntityTable<MobileDocumentRecognitionResult>();
		/// <summary>Organizations whose stamp and signature were uploaded (on the web: a test-only call here).</summary>
		public HashSet<Guid> StampsUploaded { get; } = new HashSet<Guid>();
		private readonly EntityTable<MobileDocumentTemplate> templates = new EntityTable<MobileDocumentTemplate>();

		private static readonly MobileDocumentTemplate[] ElbaTemplates = ReadTemplates();

		/// <summary>The organization's templates changed after the revision; Elba's own are given to it the first time.</summary>
		public MobileDocumentTemplate[] Templates(Guid organizationId, long afterRevision)
		{
			if (!templates.All(organizationId).Any())
			{
				foreach (var template in ElbaTemplates)
				{
					var copy = Json.Copy(template);
					copy.OrganizationId = organizationId;
					templates.Save(organizationId, copy);
				}
			}
			return templates.Since(organizationId, afterRevision);
		}

		private static MobileDocumentTemplate[] ReadTemplates()
		{
			using (var stream = typeof(DocumentsData).Assembly.GetManifestResourceStream("DocumentTemplates.json"))
			using (var reader = new StreamReader(stream, Encoding.UTF8))
				return Json.Deserialize<MobileDocumentTemplate[]>(reader.ReadToEnd());
		}
	}

	/// <summary>What a recognition read from the photos: the document, its items and the contractor (any may be missing), and the fields it is unsure of.</summary>
	public class RecognizedData
	{
		public MobileDocument Document { get; set; }
		public MobileDocumentItem[] Items { get; set; }
		public MobileContractor Contractor { get; set; }
		/// <summary>Names of the document's properties the recognition is unsure of (Number, Date, Comment).</summary>
		public string[] Uncertain { get; set; }
	}

	/// <summary>A recognition as tests see it.</summary>
	public class RecognitionSummary
	{
		public Guid Id { get; set; }
		public MobileDocumentType DocumentType { get; set; }
		public MobileDocumentRecognitionUiState UiState { get; set; }
		public MobileDocumentRecognitionResultState? ResultState { get; set; }
		public bool Ended { get; set; }
		public int Images { get; set; }
	}

	/// <summary>Test-only calls of the documents: what only the real server makes (a stamp uploaded on the web, a recognition's result) and what it keeps (letters).</summary>
	public sealed partial class BackendServer
	{
		/// <summary>The organization's stamp and signature are uploaded (or removed), as on the web.</summary>
		public void SetStampAndSignature(Guid organizationId, bool uploaded)
		{
			lock (State)
			{
				if (State.Organizations.Find(organizationId) == null)
					throw new ApiException(404, null);
				if (uploaded)
					State.Documents.StampsUploaded.Add(organizationId);
				else
					State.Documents.StampsUploaded.Remove(organizationId);
			}
		}

		/// <summary>The letters the organization sent with documents, oldest first.</summary>
		public SentLetter[] GetSentLetters(Guid organizationId)
		{
			lock (State)
				return State.Documents.Letters.Where(x => x.OrganizationId == organizationId).ToArray();
		}

		/// <summary>The organization's recognitions, ended ones included, oldest first.</summary>
		public RecognitionSummary[] GetRecognitions(Guid organizationId)
		{
			lock (State)
				return State.Documents.Recognitions.All(organizationId).OrderBy(x => x.Created).Select(x => new RecognitionSummary
				{
					Id = x.Id,
					DocumentType = x.Info.DocumentType,
					UiState = x.Info.UiState,
					ResultState = x.Info.ResultState,
					Ended = x.Deleted,
					Images = x.Info.Images?.Length ?? 0
				}).ToArray();
		}

		/// <summary>
		/// The recognition in progress reads the data: the document of the recognition's type (its id the recognition's;
		/// its placeholder values an empty list when none are given), the items, the contractor, and the sum of the items;
		/// the app gets it by sync. False when it is not in progress.
		/// </summary>
		public bool RecognizeDocument(Guid recognitionId, RecognizedData data)
		{
			lock (State)
			{
				var recognition = State.Accounts.All.SelectMany(x => x.OrganizationIds).Select(x => State.Documents.Recognitions.Find(x, recognitionId)).FirstOrDefault(x => x != null);
				if (recognition == null || recognition.Deleted || recognition.Info.UiState != MobileDocumentRecognitionUiState.Recognizing)
					return false;
				var document = Json.Copy(data.Document ?? new MobileDocument());
				document.Id = recognitionId;
				document.OrganizationId = recognition.OrganizationId;
				document.Type = recognition.Info.DocumentType;
				document.CustomPlaceholders = document.CustomPlaceholders ?? new MobileCustomPlaceholder[0];
				var items = (data.Items ?? new MobileDocumentItem[0]).Select(Json.Copy).ToArray();
				foreach (var item in items)
				{
					item.DocumentId = recognitionId;
					item.OrganizationId = recognition.OrganizationId;
					item.Sum = item.Sum ?? item.Price * item.Quantity;
				}
				recognition.Document = new RecognitionResult<MobileDocument> { Entity = document, UncertaintyPropertiesNames = (data.Uncertain ?? new string[0]).ToList() };
				recognition.DocumentItems = items.Select(x => new RecognitionResult<MobileDocumentItem> { Entity = x, UncertaintyPropertiesNames = new List<string>() }).ToArray();
				recognition.Contractor = data.Contractor == null ? null : new RecognitionResult<MobileContractor> { Entity = Json.Copy(data.Contractor), UncertaintyPropertiesNames = new List<string>() };
				recognition.Sum = items.Sum(x => x.Sum);
				recognition.Info.UiState = MobileDocumentRecognitionUiState.CompleteRecognition;
				recognition.Info.ResultState = MobileDocumentRecognitionResultState.Success;
				State.Documents.Recognitions.Save(recognition.OrganizationId, recognition);
				return true;
			}
		}

		/// <summary>
		/// /stub/documents/{organizationId}/stamp?uploaded=true (POST), /stub/documents/{organizationId}/letters (GET),
		/// /stub/documents/{organizationId}/recognitions (GET), /stub/documents/recognitions/{id} (POST, RecognizedData as JSON).
		/// </summary>
		private object DocumentsAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 3 && method == "POST" && segments[1] == "recognitions" && Guid.TryParse(segments[2], out var recognitionId))
				return RecognizeDocument(recognitionId, call.Body<RecognizedData>() ?? new RecognizedData());
			if (segments.Length != 3 || !Guid.TryParse(segments[1], out var organizationId))
				throw new ApiException(404, null);
			if (method == "POST" && segments[2] == "stamp")
			{
				SetStampAndSignature(organizationId, call.QueryBool("uploaded"));
				return null;
			}
			if (method == "GET" && segments[2] == "letters")
				return GetSentLetters(organizationId);
			if (method == "GET" && segments[2] == "recognitions")
				return GetRecognitions(organizationId);
			throw new ApiException(404, null);
		}
	}

	/// <summary>The document calls of the editor, the detail, the share and e-mail screens and the recognition.</summary>
	public static class DocumentsApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			Get("MobileProductAutocomplete/GetProductAutocompleteItemsBySubstring", ProductHints);
			Get("MobileProductAutocomplete/GetUnitAutocompleteItemsBySubstring", UnitHints);
			Post("MobileEditDocument/UploadImages", c =>
			{
				c.RequireAccount();
				return Files(c).Select(x => c.State.Printing.Store(x.Name, x.Bytes)).ToArray();
			});
			Get("MobileEditDocument/PatchItemsForSimpleDocument", PatchItemsForSimpleDocument);
			Post("MobileWebDocumentSharing/Share", Share);
			Post("MobileSendDocument/Send", Send);
			Post("MobileDocumentRecognition/StartRecognition", StartRecognition);
			Get("MobileDocumentRecognition/CancelRecognition", c => EndRecognition(c, MobileDocumentRecognitionResultState.Cancel));
			Get("MobileDocumentRecognition/Complete", c => EndRecognition(c, MobileDocumentRecognitionResultState.Success));
		}

		/// <summary>
		/// Takes the photos or files of a document to recognize: a recognition in progress, which the app sees by sync; a
		/// test-only call finishes it (BackendServer.RecognizeDocument).
		/// </summary>
		private static object StartRecognition(Call c)
		{
			var organizationId = c.Organization().Id;
			if (!Enum.TryParse<MobileDocumentType>(c.Query("documentType"), out var type))
				throw new ApiException(400, null);
			var files = Files(c);
			if (files.Count == 0 || files.Any(x => x.Bytes.Length == 0))
				throw new ApiException(400, "Не получается прикрепить файл");
			var recognition = new MobileDocumentRecognitionResult
			{
				Id = Guid.NewGuid(),
				OrganizationId = organizationId,
				Info = new MobileDocumentRecognitionInfo
				{
					UiState = MobileDocumentRecognitionUiState.Recognizing,
					DocumentType = type,
					Images = files.Select(x => c.State.Printing.Store(x.Name, x.Bytes)).ToArray()
				}
			};
			c.State.Documents.Recognitions.Save(organizationId, recognition);
			return recognition.Id;
		}

		/// <summary>A cancelled or completed recognition ends: its row goes, and sync tells the app so.</summary>
		private static object EndRecognition(Call c, MobileDocumentRecognitionResultState state)
		{
			var organizationId = c.Organization().Id;
			var recognition = c.State.Documents.Recognitions.Find(organizationId, c.QueryGuid("sagaId"));
			if (recognition == null || recognition.Deleted)
				return null;
			recognition.Info.ResultState = state;
			c.State.Documents.Recognitions.Delete(organizationId, recognition.Id);
			return null;
		}

		/// <summary>Hints from the names of the organization's own items of outgoing (or incoming) documents; hidden ones left out.</summary>
		private static object ProductHints(Call c)
		{
			var organizationId = c.Organization().Id;
			var incoming = c.QueryBool("isIncoming");
			var documents = c.State.Entities.Documents.All(organizationId)
				.Where(x => !x.Deleted && IsIncoming(x.Type) == incoming)
				.Select(x => x.Id)
				.ToHashSet();
			return Items(c, organizationId)
				.Where(x => documents.Contains(x.DocumentId) && Matches(x.ProductName, c.Query("query")) && !Hidden(c.State.Entities.HiddenProductNames, organizationId, x.ProductName))
				.GroupBy(x => x.ProductName.Trim(), StringComparer.OrdinalIgnoreCase)
				.Select(x => x.OrderByDescending(i => i.Revision).First())
				.Take(Limit(c))
				.Select(x => new MobileProductReferenceItem
				{
					Name = x.ProductName.Trim(),
					Unit = x.UnitName,
					Price = (double)x.Price,
					Discount = (double?)x.Discount,
					ProductType = x.ProductType ?? MobileProductType.Product
				})
				.ToArray();
		}

		/// <summary>Hints from the units the organization's items use; hidden ones left out.</summary>
		private static object UnitHints(Call c)
		{
			var organizationId = c.Organization().Id;
			return Items(c, organizationId)
				.Select(x => x.UnitName?.Trim())
				.Where(x => Matches(x, c.Query("query")) && !Hidden(c.State.Entities.HiddenUnitNames, organizationId, x))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.Take(Limit(c))
				.ToArray();
		}

		private static IEnumerable<MobileDocumentItem> Items(Call c, Guid organizationId)
		{
			return c.State.Entities.DocumentItems.All(organizationId).Where(x => !x.Deleted);
		}

		private static bool Matches(string value, string query)
		{
			return !string.IsNullOrWhiteSpace(value) && value.IndexOf((query ?? "").Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static bool Hidden(Dictionary<Guid, HashSet<string>> hidden, Guid organizationId, string value)
		{
			return hidden.TryGetValue(organizationId, out var names) && names.Contains(value ?? "");
		}

		private static int Limit(Call c)
		{
			return int.TryParse(c.Query("limit"), out var limit) && limit > 0 ? limit : int.MaxValue;
		}

		private static bool IsIncoming(MobileDocumentType type)
		{
			return type == MobileDocumentType.IncomingAct || type == MobileDocumentType.IncomingBill
				|| type == MobileDocumentType.IncomingDeliveryNote || type == MobileDocumentType.IncomingSimplifiedDocument;
		}

		/// <summary>The document's items as UPD lines: new ids, kept order, a product type for each.</summary>
		private static object PatchItemsForSimpleDocument(Call c)
		{
			var document = Document(c, c.QueryGuid("id"));
			return Items(c, document.OrganizationId)
				.Where(x => x.DocumentId == document.Id)
				.OrderBy(x => x.Position)
				.Select(x =>
				{
					var item = Json.Copy(x);
					item.Id = Guid.NewGuid();
					item.Revision = 0;
					item.ProductType = item.ProductType ?? MobileProductType.Product;
					return item;
				})
				.ToArray();
		}

		/// <summary>A link a client opens to see or pay the document; the server keeps what it names.</summary>
		private static object Share(Call c)
		{
			var document = Document(c, c.QueryGuid("id"));
			var token = Guid.NewGuid().ToString("N");
			c.State.Documents.SharedLinks[token] = new SharedLink { OrganizationId = document.OrganizationId, DocumentId = document.Id, WithQrCode = c.QueryBool("withQrCode") };
			return c.BaseUrl + "/Share/" + token;
		}

		/// <summary>
		/// Sends the documents to the address: the letter is kept with the files the renderer printed, and each document
		/// gets a sent mark that comes back by sync. A document deleted meanwhile refuses the letter.
		/// </summary>
		private static object Send(Call c)
		{
			var organizationId = c.Organization().Id;
			var request = c.Body<MobileSendDocumentRequest>() ?? throw new ApiException(400, null);
			var documents = (request.DocumentIds ?? new Guid[0]).Select(id => c.State.Entities.Documents.Find(organizationId, id)).ToArray();
			if (documents.Length == 0 || documents.Any(x => x == null || x.Deleted))
				throw new ApiException(400, "Документ удалён на сервере");
			c.State.Documents.Letters.Add(new SentLetter
			{
				OrganizationId = organizationId,
				Request = request,
				Attachments = documents.Select(x => Printing.Pdf(PrintingApi.Printout(c, x.Id), request.WithStampsAndSigns, request.WithQrCode).Name).ToArray()
			});
			foreach (var document in documents)
				c.State.Documents.SentDocuments.Save(organizationId, new MobileSentDocument { Id = Guid.NewGuid(), OrganizationId = organizationId, DocumentId = document.Id });
			return null;
		}

		private static MobileDocument Document(Call c, Guid id)
		{
			var document = c.State.Entities.Documents.Find(c.Organization().Id, id);
			return document != null && !document.Deleted ? document : throw new ApiException(400, "Документ удалён на сервере");
		}

		/// <summary>The files of a multipart body as the app sends them (document images, photos to recognize, the database file): every part named File, its file name the Base64 of the name.</summary>
		public static List<(string Name, byte[] Bytes)> Files(Call c)
		{
			var body = c.RawBody;
			var firstLine = Encoding.ASCII.GetString(body, 0, Math.Max(0, Array.IndexOf(body, (byte)'\r')));
			if (!firstLine.StartsWith("--"))
				throw new ApiException(400, null);
			var reader = new MultipartReader(firstLine.Substring(2), new MemoryStream(body));
			var files = new List<(string, byte[])>();
			for (var section = reader.ReadNextSectionAsync().GetAwaiter().GetResult(); section != null; section = reader.ReadNextSectionAsync().GetAwaiter().GetResult())
			{
				ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition);
				var encoded = disposition?.FileName.Value?.Trim('"') ?? "";
				string name;
				try
				{
					name = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
				}
				catch (FormatException)
				{
					name = encoded;
				}
				using (var bytes = new MemoryStream())
				{
					section.Body.CopyTo(bytes);
					files.Add((name, bytes.ToArray()));
				}
			}
			return files;
		}
	}
}
