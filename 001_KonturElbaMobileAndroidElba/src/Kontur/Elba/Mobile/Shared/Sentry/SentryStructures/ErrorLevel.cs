/*
 * Severity levels ordered from Fatal (0) down to Debug (4).
 */
namespace Kontur.Elba.Mobile.Shared.Sentry.SentryStructures
{
    public enum ErrorLevel
    {
        Fatal,
        Error,
        Warning,
        Info,
        Debug
    }
}
