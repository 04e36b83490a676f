/*
 * Six states with implicit values 0 to 5. InProcess is 0 and is the default value.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Recognition
{
    public enum MobileDocumentRecognitionState
    {
        InProcess,
        Complete,
        Error,
        WrongType,
        WrongOrganization,
        DifferentType,
    }
}
