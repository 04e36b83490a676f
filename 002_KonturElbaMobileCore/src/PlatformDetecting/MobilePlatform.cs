/*
 * The mobile platforms told apart: Android and Ios, valued 0 and 1.
 */
namespace Kontur.Elba.Mobile.Core.PlatformDetecting
{
    public enum MobilePlatform
    {
        Android,
        Ios
    }
}
