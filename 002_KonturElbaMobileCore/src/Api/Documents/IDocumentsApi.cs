/*
 * Server operations on documents: publishing a document with its items, deletion within an
 * organization, sharing, sending by e-mail, and re-fetching items for a simple document.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
    public interface IDocumentsApi
    {
		/// <summary>
		/// Cancellation tokens here are nullable and default to null. PatchItemsForSimpleDocument
		/// takes none.
		/// </summary>
		Task PublishDocument(Document document, DocumentItem[] items, CancellationToken? cancellationToken = null);
        Task DeleteDocument(Guid documentId, Guid organizationId, CancellationToken? cancellationToken = null);
        /// <summary>
        /// Returns a string for the shared document. withQrCode is passed through to the server.
        /// </summary>
        Task<string> Share(Guid documentId, bool withQrCode, CancellationToken? cancellationToken = null);
		Task SendViaEmail(MobileSendDocumentRequest mobileSendDocument, CancellationToken? cancellationToken = null);
		Task<MobileDocumentItem[]> PatchItemsForSimpleDocument(Guid documentId);
	}
}
