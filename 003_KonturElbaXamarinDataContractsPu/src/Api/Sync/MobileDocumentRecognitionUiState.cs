namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileDocumentRecognitionUiState
    {
        Recognizing,
        Success,
        Warning,
    }
}
