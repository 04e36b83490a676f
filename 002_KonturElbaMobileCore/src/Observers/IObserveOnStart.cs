namespace Kontur.Elba.Mobile.Core.Observers
{
    /// <summary>
    /// Told once the application has started.
    /// </summary>
    public interface IObserveOnStart
    {
        void OnStart();
    }
}
