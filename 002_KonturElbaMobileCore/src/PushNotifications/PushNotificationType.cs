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
        LetterReceived
    }
}
