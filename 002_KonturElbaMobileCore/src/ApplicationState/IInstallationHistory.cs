/*
 * Facts about this installation. Document creation and logins are reported through DocumentCreated
 * and UserLoggedIn, read-only flags answer questions about free document limits and past logins,
 * and settable members hold the last login, database version, demo mode and a pending PIN request.
 */
namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public interface IInstallationHistory
    {
        void DocumentCreated();
        void UserLoggedIn(string login);
        bool FreeDocumentLimitReachedBeforeLogin { get; }
        bool FreeDocumentLimitReached { get; }
        string LastAccessLogin { get; set; }
        long DatabaseVersion { get; set; }
        bool LoggedInAtLeastOnce { get; }
        bool DemoMode { get; set; }
        bool RequirePinCodeSetOnNextLogin { get; set; }
    }
}
