namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    /// <summary>
    /// The PIN code and fingerprint lock of the application.
    /// </summary>
    public interface IPinCodeService
    {
        bool IsWaitingPinCode { get; set; }
        bool NeedToShow();
        bool IsFingerprintAvailable();
        void ShowFingerprintIfNeed();
        void HidePinCodeIfNeed();
        bool IsForeground();
    }
}
