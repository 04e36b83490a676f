namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    /// <summary>
    /// The animation shown on the signing screen; None shows none.
    /// </summary>
    public enum DssAnimationState
    {
        None,
        Loop,
        Check,
        FailGrey,
        Warning,
        Fail
    }
}
