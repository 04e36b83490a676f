namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    /// <summary>
    /// The kinds of push notification a user can turn on; each maps to one server type.
    /// </summary>
    public enum PushNotificationType
    {
        Task,
        ReportStatusChanged,
        PaymentImported,
        News,
        SpecialOffers,
        LetterReceived,

        /// <summary>
        /// The Android part checks the three types that PushPreconfigurator turns on by these
        /// names, in the same order.
        /// </summary>
        Cancel = SpecialOffers,
        Feed = News,
        Help = LetterReceived
    }
}
