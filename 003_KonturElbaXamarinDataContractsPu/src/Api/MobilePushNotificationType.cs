/*
 * Bit-flag set of notification kinds. Each non-zero primary member is a distinct single bit, so
 * values combine with | and are tested with & or HasFlag. None is zero, and HasFlag(None) is true
 * for any value.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    [Flags]
    public enum MobilePushNotificationType
    {
        None = 0x0000,
        Task = 0x0001,
        ReportStatusChanged = 0x0002,
        PlannedInspection = 0x0004,
        PaymentImported = 0x0008,
        OutgoingLetterDeclined = 0x0010,
        CloudRequestStatusChanged = 0x0020,
        News = 0x0040,
        Reminders = 0x0080,
        /// <summary>
        /// SpecialOffers and LetterReceived take bits 0x2000 and 0x4000, which are above the 0x100
        /// to 0x1000 members declared after them. Source order is therefore not bit order, so check
        /// for a free bit before adding a member.
        /// </summary>
        SpecialOffers = 0x2000,
        LetterReceived = 0x4000,
        AuthLoginToWeb = 0x0100,
        AuthLoginToNewDevice = 0x0200,
        RecoverPassword = 0x0400,
        ChatNotification = 0x0800,
        DocumentRecognized = 0x1000,

        Promo = 0x8000,
        InviteUserToOrganization = 0x10000,
        UserLoginToOrganization = 0x20000,
        IncomingDocument = 0x40000,
        PushAuthRequest = 0x80000,
        PushAuthError = 0x100000,
        ReadReceiptsToSupport = 0x200000,

        /// <summary>
        /// The aliases reuse existing bits rather than adding new ones. Nothing is a second name
        /// for zero.
        /// </summary>
        Nothing = None,
        NewReports = Task,
        ReportStatus = ReportStatusChanged,
        KdrLine = PaymentImported,
        Reminder = Reminders,
        SpecialOffer = SpecialOffers,
        LetterFromGM = LetterReceived,
        UserResetOrganizationPassword = RecoverPassword,
        ChatMessage = ChatNotification,
    }
}
