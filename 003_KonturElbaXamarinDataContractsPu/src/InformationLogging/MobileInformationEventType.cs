/*
 * Logged app event kinds: OpeningApp 0, ActivatingApp 1, UserLoggedIn 2.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging
{
    public enum MobileInformationEventType
    {
        OpeningApp = 0,
        ActivatingApp = 1,
        UserLoggedIn = 2,
    }
}
