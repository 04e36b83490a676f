namespace Kontur.Elba.Mobile.AndroidElba
{
    /// <summary>
    /// The answer to a permission request. A refusal that was not asked before is final for this
    /// time (Denied); one asked before can only be undone in the app settings (NotGranted).
    /// </summary>
    public enum CheckingResult
    {
        Success,
        FailureAlreadyRequested,
        NotGranted = FailureAlreadyRequested,
        FailureNotAlreadyRequested,
        Denied = FailureNotAlreadyRequested
    }
}
