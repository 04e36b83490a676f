namespace Kontur.Elba.Mobile.Core.BadgeNotifications
{
    /// <summary>
    /// The badge counters; each is stored under its name.
    /// </summary>
    public enum BadgeCounterType
    {
        ReportsBadgeCounter,
        LettersBadgeCounter,
        PlannedPaymentsBadgeCounter,
        ContentCounter,
        Incoming
    }
}
