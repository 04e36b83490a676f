namespace Kontur.Elba.Mobile.Core.PlatformDetecting
{
    /// <summary>
    /// Tells which platform the application runs on.
    /// </summary>
    public interface ICurrentPlatformDetector
    {
        MobilePlatform GetPlatform();
    }
}
