namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileDocumentRecognitionResultState
    {
        Success,
        WithInternalWarning,
        WithExternalWarning,
        Error,
    }
}
