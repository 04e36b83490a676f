/*
 * Requires passwords of at least six characters. On iOS the message contains a line break, and on
 * other platforms it stays on one line.
 */
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class PasswordLengthValidator : MinimumSymbolsCountValidator
    {
        public PasswordLengthValidator(ICurrentPlatformDetector currentPlatformDetector) 
            : base(6, currentPlatformDetector.GetPlatform() == MobilePlatform.Ios ? "Пароль должен быть не короче\n6 символов" : "Пароль должен быть не короче 6 символов")
        {
        }
    }
}
