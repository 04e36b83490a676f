/*
 * Eight result values, 0 to 7, with Success at 0. Ok and NoError equal Success. Failed, Fail and
 * FatalError all equal Error (3).
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileDocumentRecognitionResultState
    {
        Success,
        WithInternalWarning,
        WithExternalWarning,
        Error,

        NotAllFieldsMatched,
        WrongFormat,
        PartialError,
        Cancel,

        Ok = Success,
        NoError = Success,
        Failed = Error,
        Fail = Error,
        FatalError = Error,
    }
}
