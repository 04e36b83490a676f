namespace Kontur.Elba.Mobile.Core.Infrastructure.PinCode
{
    /// <summary>
    /// What the PIN code screen is opened for. Several callers name the same flow differently, so
    /// those names are aliases.
    /// </summary>
    public enum PinCodeSetPageMode
    {
        /// <summary>
        /// Enter a new code twice.
        /// </summary>
        Create,

        /// <summary>
        /// Enter the current code to turn the PIN off.
        /// </summary>
        Delete,

        /// <summary>
        /// Enter the current code, then the new one twice.
        /// </summary>
        Change,

        /// <summary>
        /// Create a code right after the first login.
        /// </summary>
        CreateOnFirstLogin,

        Set = Create,
        SetAndEnable = Create,
        Disable = Delete,
        ResetToSet = Change
    }
}
