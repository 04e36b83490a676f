namespace Kontur.Elba.Mobile.Core.Business.Login
{
    /// <summary>
    /// The login saved by the old version of the app, read once to fill the login field.
    /// </summary>
    public interface IAndroidOldVersionLoginProvider
    {
        string GetLogin();

        void ClearLogin();
    }
}
