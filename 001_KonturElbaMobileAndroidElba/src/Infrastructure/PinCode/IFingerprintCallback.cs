namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public interface IFingerprintCallback
    {
        /// <summary>
        /// Called once the fingerprint is accepted.
        /// </summary>
        void OnFingerprintCheckSuccess();

        /// <param name="message">может быть равен нулю, когда сообщение не поддерживается версией Android</param>
        void ShowMessage(string message);
    }
}
