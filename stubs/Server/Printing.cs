// Stand-in for the server's print engine: a plain renderer (blank PNG pages, as many as the lines need; PDF and DOCX files that name what was printed) and the printing endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Microsoft.AspNetCore.Http;
using StbImageWriteSharp;

namespace StubServer
{
	public partial class ServerState
	{
		/// <summary>Print jobs by ticket and files by id (uploaded by the app, or kept for it).</summary>
		public Printing Printing { get; } = new Printing();
	}

	/// <summary>A file answer: its bytes go out as they are, its name in Content-Disposition.</summary>
	public sealed class ServerFile
	{
		public ServerFile(string name, string contentType, byte[] bytes)
		{
			Name = name;
			ContentType = contentType;
			Bytes = bytes;
		}

		public string Name { get; }
		public string ContentType { get; }
		public byte[] Bytes { get; }

		public Task WriteTo(HttpResponse response)
		{
			response.ContentType = ContentType;
			response.Headers["Content-Disposition"] = "attachment; filename*=UTF-8''" + Uri.EscapeDataString(Name);
			return response.Body.WriteAsync(Bytes, 0, Bytes.Length);
		}
	}

	/// <summary>
	/// What was printed: a title (a document's type, number and date) and its lines (items, rows). The
	/// pages are blank; only their count follows the lines.
	/// </summary>
	public sealed class Printout
	{
		public const int LinesPerPage = 10;

		public Printout(string title, int lines)
		{
			Title = title;
			Lines = lines;
		}

		public string Title { get; }
		public int Lines { get; }

		/// <summary>One page holds up to LinesPerPage lines; a printout without lines has one page.</summary>
		public int Pages => 1 + Math.Max(0, Lines - 1) / LinesPerPage;
	}

	/// <summary>
	/// Print jobs (ready as soon as begun) and stored files. Documents, reconciliation acts and letter
	/// attachments are printed through the same calls: Begin, Result, Page, File.
	/// </summary>
	public class Printing
	{
		private readonly Dictionary<string, Printout> jobs = new Dictionary<string, Printout>();
		private readonly Dictionary<Guid, ServerFile> files = new Dictionary<Guid, ServerFile>();

		/// <summary>Starts printing; the ticket names the job in Result and Page.</summary>
		public string Begin(Printout printout)
		{
			var ticket = Guid.NewGuid().ToString("N");
			jobs[ticket] = printout;
			return ticket;
		}

		/// <summary>The job's state: always ready, with its page count; an unknown ticket answers 404.</summary>
		public MobilePrintResult Result(string ticket)
		{
			return new MobilePrintResult { IsReady = true, PagesCount = Job(ticket).Pages };
		}

		/// <summary>Page pageNumber (from 0) of the job as a blank PNG; one past the last answers 404.</summary>
		public ServerFile Page(string ticket, int pageNumber)
		{
			var printout = Job(ticket);
			if (pageNumber < 0 || pageNumber >= printout.Pages)
				throw new ApiException(404, null);
			return new ServerFile(printout.Title + " " + (pageNumber + 1) + ".png", "image/png", BlankPng());
		}

		/// <summary>Keeps a file (an uploaded image, an attachment) and returns its new id.</summary>
		public Guid Store(string name, byte[] bytes)
		{
			var id = Guid.NewGuid();
			files[id] = new ServerFile(name, MimeType(name), bytes);
			return id;
		}

		/// <summary>The stored file, or null.</summary>
		public ServerFile File(Guid id)
		{
			return files.TryGetValue(id, out var file) ? file : null;
		}

		private Printout Job(string ticket)
		{
			return ticket != null && jobs.TryGetValue(ticket, out var printout) ? printout : throw new ApiException(404, null);
		}

		/// <summary>A blank A4 page, one pixel a millimetre.</summary>
		public static byte[] BlankPng()
		{
			const int width = 210, height = 297;
			var white = Enumerable.Repeat((byte)255, width * height * 3).ToArray();
			using (var output = new MemoryStream())
			{
				new ImageWriter().WritePng(white, width, height, ColorComponents.RedGreenBlue, output);
				return output.ToArray();
			}
		}

		/// <summary>A PDF of blank pages, as many as the printout has; its title names it, its subject tells the options.</summary>
		public static ServerFile Pdf(Printout printout, bool withStampAndSign, bool withQrCode)
		{
			var objects = new List<string>
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, printout.Pages).Select(i => (4 + i) + " 0 R")) + "] /Count " + printout.Pages + " >>",
				"<< /Title <" + Utf16Hex(printout.Title) + "> /Subject <" + Utf16Hex(Options(withStampAndSign, withQrCode)) + "> >>"
			};
			objects.AddRange(Enumerable.Range(0, printout.Pages).Select(_ => "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>"));
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}
			var xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
			foreach (var offset in offsets)
				pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 3 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return new ServerFile(printout.Title + ".pdf", "application/pdf", Encoding.ASCII.GetBytes(pdf.ToString()));
		}

		/// <summary>A Word document whose paragraphs name the printout, its options and its line count.</summary>
		public static ServerFile Docx(Printout printout, bool withStampAndSign, bool withQrCode)
		{
			const string docxType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
			var paragraphs = new[] { printout.Title, Options(withStampAndSign, withQrCode), "Строк: " + printout.Lines }
				.Select(x => "<w:p><w:r><w:t>" + SecurityElement.Escape(x) + "</w:t></w:r></w:p>");
			var parts = new Dictionary<string, string>
			{
				["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
					+ "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
					+ "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
				["_rels/.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
					+ "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
				["word/document.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>"
					+ string.Concat(paragraphs) + "</w:body></w:document>"
			};
			using (var output = new MemoryStream())
			{
				using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
				{
					foreach (var part in parts)
					{
						using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open(), new UTF8Encoding(false)))
							writer.Write(part.Value);
					}
				}
				return new ServerFile(printout.Title + ".docx", docxType, output.ToArray());
			}
		}

		private static string Options(bool withStampAndSign, bool withQrCode)
		{
			return (withStampAndSign ? "С печатью и подписью" : "Без печати и подписи") + (withQrCode ? ", с QR-кодом" : "");
		}

		private static string Utf16Hex(string text)
		{
			return "FEFF" + string.Concat(Encoding.BigEndianUnicode.GetBytes(text).Select(x => x.ToString("X2")));
		}

		private static string MimeType(string name)
		{
			switch (Path.GetExtension(name ?? "").ToLowerInvariant())
			{
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".pdf": return "application/pdf";
				default: return "application/octet-stream";
			}
		}
	}

	/// <summary>
	/// The printing endpoints (MobilePrintDocument/*): a document or a reconciliation act of the active
	/// organization, by id.
	/// </summary>
	public static class PrintingApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			routes["POST MobilePrintDocument/BeginPrint"] = c => c.State.Printing.Begin(Printout(c, c.QueryGuid("documentId")));
			routes["GET MobilePrintDocument/GetPrintResult"] = PrintResult;
			routes["GET MobilePrintDocument/GetPrintedImage"] = PrintedImage;
			routes["GET MobilePrintDocument/PrintPdf"] = c => Printing.Pdf(Printout(c, c.QueryGuid("id")), c.QueryBool("withStampAndSign"), c.QueryBool("withQrCode"));
			routes["GET MobilePrintDocument/PrintDocx"] = c => Printing.Docx(Printout(c, c.QueryGuid("id")), c.QueryBool("withStampAndSign"), c.QueryBool("withQrCode"));
			routes["GET MobilePrintDocument/GetFile"] = c => Checked(c).Printing.File(c.QueryGuid("id")) ?? throw new ApiException(404, null);
		}

		/// <summary>The state of a print job (a document's, an act's or a letter attachment's) by its ticket.</summary>
		public static object PrintResult(Call c)
		{
			return Checked(c).Printing.Result(c.Query("ticket"));
		}

		/// <summary>A page of a print job (a document's, an act's or a letter attachment's) by its ticket.</summary>
		public static object PrintedImage(Call c)
		{
			return Checked(c).Printing.Page(c.Query("ticket"), int.TryParse(c.Query("pageNumber"), out var page) ? page : -1);
		}

		private static ServerState Checked(Call c)
		{
			c.Organization();
			return c.State;
		}

		/// <summary>
		/// A document: "Счёт № 5 от 01.02.2025", one line an item. A reconciliation act: "Акт сверки с
		/// контрагентом за период", one line a document or payment of its contractor in its period. Anything
		/// else, or a deleted one: 404.
		/// </summary>
		public static Printout Printout(Call c, Guid id)
		{
			var organizationId = c.Organization().Id;
			var entities = c.State.Entities;
			var document = entities.Documents.Find(organizationId, id);
			if (document != null && !document.Deleted)
				return new Printout(DocumentTitle(document), entities.DocumentItems.All(organizationId).Count(x => x.DocumentId == id && !x.Deleted));
			var act = entities.ReconciliationActs.Find(organizationId, id);
			if (act == null || act.Deleted)
				throw new ApiException(404, null);
			var contractor = entities.Contractors.Find(organizationId, act.ContractorId);
			bool InPeriod(DateTime? date) => date >= act.StartDate.Date && date < act.EndDate.Date.AddDays(1);
			var lines = entities.Documents.All(organizationId).Count(x => !x.Deleted && x.ContractorId == act.ContractorId && InPeriod(x.Date))
				+ entities.KdrLines.All(organizationId).Count(x => !x.Deleted && x.ContractorId == act.ContractorId && InPeriod(x.Date));
			return new Printout("Акт сверки с " + (contractor?.Name ?? "контрагентом") + " за " + act.StartDate.ToString("dd.MM.yyyy") + "–" + act.EndDate.ToString("dd.MM.yyyy"), lines);
		}

		public static string DocumentTitle(MobileDocument document)
		{
			var type = typeof(MobileDocumentType).GetField(document.Type.ToString())?.GetCustomAttribute<EnumMemberDescAttribute>()?.Text ?? "Документ";
			return type + (string.IsNullOrEmpty(document.Number) ? "" : " № " + document.Number) + (document.Date.HasValue ? " от " + document.Date.Value.ToString("dd.MM.yyyy") : "");
		}
	}
}
