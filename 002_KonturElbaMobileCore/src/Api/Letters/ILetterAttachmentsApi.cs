/*
 * Downloads or prints a letter attachment by file id. Here the cancellation token is required, not
 * optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
	public interface ILetterAttachmentsApi
	{
		Task<ServerFileResult> GetFile(Guid fileId, CancellationToken cancellationToken);
		Task<PrintResult> PrintAttachment(Guid fileId, CancellationToken cancellationToken);
	}
}
