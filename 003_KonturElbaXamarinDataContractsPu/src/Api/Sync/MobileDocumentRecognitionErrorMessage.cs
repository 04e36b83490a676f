/*
 * Title and body text of a document recognition error.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public class MobileDocumentRecognitionErrorMessage
	{
		public string Title { get; set; }

		public string Body { get; set; }
	}
}
