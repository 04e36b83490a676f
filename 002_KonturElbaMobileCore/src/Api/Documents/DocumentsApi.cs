/*
 * Publishes, deletes, shares and emails documents, and patches the items of simple documents
 * through the server endpoints. Save and delete take the organization id from their arguments or
 * the document. Share, email and item patching use the current organization context through
 * GetOrDefault. All calls except item patching pass an optional cancellation token on to the
 * request.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
	public class DocumentsApi : IDocumentsApi
	{
		private readonly IElbaEndpoint elba;
		private readonly IOrganizationContext organizationContext;

		public DocumentsApi(IElbaEndpoint elba, IOrganizationContext organizationContext)
		{
			this.elba = elba;
			this.organizationContext = organizationContext;
		}

		public Task PublishDocument(
			Document document,
			DocumentItem[] items, 
			CancellationToken? cancellationToken = null)
		{
			// The document and its items are converted to their mobile forms and sent in one body.
			// A null items array makes Select throw ArgumentNullException before any request is
			// made.
			var data = new MobileEditDocumentViewData
			{
				Document = document.ToMobile(),
				Items = items.Select(Converter.ToMobile).ToArray()
			};
			return elba.PostTo("MobileEditDocument/Save")
			           .WithOrganizationId(document.OrganizationId)
			           .WithJsonBody(data)
			           .ExecuteAsync(cancellationToken);
		}

		public Task DeleteDocument(Guid documentId, Guid organizationId, CancellationToken? cancellationToken = null)
		{
			return elba.PostTo("MobileEditDocument/Delete")
			    .WithOrganizationId(organizationId)
			    .WithQuery("id", documentId.ToString())
			    .ExecuteAsync(cancellationToken);
		}

		/// <summary>
		/// withQrCode is sent as "True" or "False", and the server's string response is returned as
		/// is.
		/// </summary>
		public async Task<string> Share(Guid documentId, bool withQrCode, CancellationToken? cancellationToken = null)
		{
			return await elba.PostTo("MobileWebDocumentSharing/Share")
				.WithOrganizationId(organizationContext.GetOrDefault())
				.WithQuery("id", documentId.ToString())
				.WithQuery("withQrCode", withQrCode.ToString())
				.ExecuteAsync<string>(cancellationToken)
                .ConfigureAwait(false);
		}

		/// <summary>
		/// The request object is sent as the JSON body without any conversion.
		/// </summary>
		public Task SendViaEmail(MobileSendDocumentRequest mobileSendDocument, CancellationToken? cancellationToken = null)
		{
			return elba.PostTo("MobileSendDocument/Send")
			           .WithOrganizationId(organizationContext.GetOrDefault())
			           .WithJsonBody(mobileSendDocument)
			           .ExecuteAsync(cancellationToken);
		}

	    /// <summary>
	    /// Takes no cancellation token and returns the server's item array for the given document.
	    /// </summary>
	    public Task<MobileDocumentItem[]> PatchItemsForSimpleDocument(Guid documentId)
	    {
	        return elba.Get("MobileEditDocument/PatchItemsForSimpleDocument")
	            .WithOrganizationId(organizationContext.GetOrDefault())
	            .WithQuery("id", documentId.ToString())
	            .ExecuteAsync<MobileDocumentItem[]>();
		}
	}
}
