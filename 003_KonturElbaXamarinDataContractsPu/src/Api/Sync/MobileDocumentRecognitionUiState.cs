/*
 * Six UI states, 0 to 5. Recognition and InProgress equal Recognizing, Done equals Success, and
 * Recognized equals CompleteRecognition (4).
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileDocumentRecognitionUiState
    {
        Recognizing,
        Success,
        Warning,

        QueueChecker,
        CompleteRecognition,
        Error,

        Recognition = Recognizing,
        InProgress = Recognizing,
        Recognized = CompleteRecognition,
        Done = Success,
    }
}
