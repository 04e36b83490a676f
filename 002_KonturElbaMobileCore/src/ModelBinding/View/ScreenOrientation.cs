namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    /// <summary>
    /// How a screen is turned, as the platforms report it to the pages.
    /// </summary>
    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
