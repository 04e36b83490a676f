/*
 * Drives server-side document recognition as a three-call protocol. StartRecognition uploads the
 * files with the document type and returns a Guid. CancelRecognition or CompleteRecognition later
 * send that Guid back as the saga id. Each request is scoped to the current organization read
 * through GetOrDefault, and each passes its optional cancellation token on to the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
	public class DocumentRecognitionApi : IDocumentRecognitionApi
	{
		private readonly IElbaEndpoint Elba;
		private readonly IOrganizationContext OrganizationContext;

		public DocumentRecognitionApi(IElbaEndpoint elba, IOrganizationContext organizationContext)
		{
			Elba = elba;
			OrganizationContext = organizationContext;
		}

		public async Task<Guid> StartRecognition(IEnumerable<FileAttachResult> files, MobileDocumentType documentType, CancellationToken? cancellationToken = null)
		{
		    // The file sequence is enumerated once into an array of HttpFile wrappers holding each
		    // attachment's bytes and file name.
		    var httpFiles = files.Select(x => new HttpFile(x.Bytes, x.FileName)).ToArray();
			// The document type is sent as the string GetFirstDeclaredName returns for it.
			return await Elba.PostTo("MobileDocumentRecognition/StartRecognition")
			                 .WithOrganizationId(OrganizationContext.GetOrDefault())
			                 .WithFiles(httpFiles)
			                 .WithQuery("documentType", documentType.GetFirstDeclaredName())
                             .ExecuteAsync<Guid>(cancellationToken)
                             .ConfigureAwait(false);
		}

		public async Task CancelRecognition(Guid id, CancellationToken? cancellationToken = null)
		{
			// Cancel and complete are both GETs and, unlike start, await the request without
			// ConfigureAwait(false).
			await Elba.Get("MobileDocumentRecognition/CancelRecognition")
			         .WithOrganizationId(OrganizationContext.GetOrDefault())
			         .WithQuery("sagaId", id.ToString())
			         .ExecuteAsync(cancellationToken);
		}

		public async Task CompleteRecognition(Guid id, CancellationToken? cancellationToken = null)
		{
			await Elba.Get("MobileDocumentRecognition/Complete")
			         .WithOrganizationId(OrganizationContext.GetOrDefault())
			         .WithQuery("sagaId", id.ToString())
			         .ExecuteAsync(cancellationToken);
		}
	}
}
