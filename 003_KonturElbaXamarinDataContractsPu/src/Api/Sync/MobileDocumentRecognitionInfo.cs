/*
 * Describes one recognition attempt: its UI state, an optional result state, the error message,
 * the document type and the Guids of the images.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	public class MobileDocumentRecognitionInfo
	{
		public MobileDocumentRecognitionUiState UiState { get; set; }

		public MobileDocumentRecognitionResultState? ResultState { get; set; }

		public MobileDocumentRecognitionErrorMessage ErrorMessage { get; set; }

		public MobileDocumentType DocumentType { get; set; }

		public Guid[] Images { get; set; }
	}
}
