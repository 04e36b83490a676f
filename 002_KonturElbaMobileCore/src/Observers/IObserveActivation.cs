namespace Kontur.Elba.Mobile.Core.Observers
{
    /// <summary>
    /// Told when the application comes to the foreground.
    /// </summary>
    public interface IObserveActivation
    {
        void OnActivate();
    }
}
