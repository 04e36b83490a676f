/*
 * Drives a server-side recognition job for attached files. Starting it for a document type returns
 * the job's Guid, which the cancel and complete calls then take. Every cancellation token is
 * optional.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
	public interface IDocumentRecognitionApi
	{
		Task<Guid> StartRecognition(IEnumerable<FileAttachResult> files, MobileDocumentType documentType, CancellationToken? cancellationToken = null);
		Task CancelRecognition(Guid id, CancellationToken? cancellationToken = null);
		Task CompleteRecognition(Guid id, CancellationToken? cancellationToken = null);
	}
}
