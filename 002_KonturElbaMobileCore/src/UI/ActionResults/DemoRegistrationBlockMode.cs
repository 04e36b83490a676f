namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    /// <summary>
    /// How a screen shows the demo mode's call to register.
    /// </summary>
    public enum DemoRegistrationBlockMode
    {
        Hidden,
        Short,
        Long,
    }
}
