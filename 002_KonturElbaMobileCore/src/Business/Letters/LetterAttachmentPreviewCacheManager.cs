/*
 * Builds page-image previews of letter attachments on top of a shared preview cache. It uses the
 * attachment API both for raw downloads and for server-side printing. Fetching a raw file here
 * also stores it in the separate attachment file cache. The view model enters through
 * GetOrDownloadAndCacheAttachmentImage, which hands the base class the id and the list of names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
	public class LetterAttachmentPreviewCacheManager : FilePreviewCacheManager
	{
		private readonly ILetterAttachmentsApi letterAttachmentsApi;
		private readonly LetterAttachmentFileCacheManager letterAttachmentFileCacheManager;
		/// <summary>
		/// The base class reads this as the number of days that cached preview images stay valid.
		/// </summary>
		protected override int FileImageCacheLifetimeDays => 14;

		public LetterAttachmentPreviewCacheManager(
			IOrganizationScope organizationScope,
			IFilesService filesService,
			ILog log,
			ILetterAttachmentsApi letterAttachmentsApi,
			LetterAttachmentFileCacheManager letterAttachmentFileCacheManager) : base(organizationScope, filesService, log)
		{
			this.letterAttachmentsApi = letterAttachmentsApi;
			this.letterAttachmentFileCacheManager = letterAttachmentFileCacheManager;
		}

		/// <summary>
		/// This always downloads, then awaits storing the result in the attachment file cache
		/// before returning it, so the file is cached by the time the caller gets it.
		/// </summary>
		public override async Task<ServerFileResult> GetFileResult(Guid fileId, CancellationToken cancellationToken)
		{
			var fromServer = await letterAttachmentsApi.GetFile(fileId, cancellationToken);
			await letterAttachmentFileCacheManager.CacheFileIfNotCached(fileId, cancellationToken, fromServer);
			return fromServer;
		}

		protected override async Task<PrintResult> GetPrintedResult(Guid fileId, CancellationToken cancellationToken)
		{
			return await letterAttachmentsApi.PrintAttachment(fileId, cancellationToken);
		}

		/// <summary>
		/// When FileNameIsImage accepts the name, names holds the attachment's own id; otherwise
		/// the list stays empty. The id's string form is passed to the base as the second argument,
		/// and the resulting streams come back as an array.
		/// </summary>
		public async Task<Stream[]> GetOrDownloadAndCacheAttachmentImage(Guid fileId, string fileName, CancellationToken cancellationToken)
		{
			var names = new List<Guid>();

			if (fileName.FileNameIsImage())
				names.Add(fileId);

			var results = await GetOrDownloadAndCacheFileImageWithNames(fileId, fileId.ToString(), names, cancellationToken);

			return results
						.EmptyIfNull()
						.Select(p => p.Stream)
						.ToArray();
		}
	}
}
