namespace Kontur.Elba.Mobile.Core.DomainModel
{
    /// <summary>
    /// Starts and stops the platform's periodic download of updates in the background.
    /// </summary>
    public interface IBackgroundUpdatingManager
    {
        void Start();

        void Stop();
    }
}
