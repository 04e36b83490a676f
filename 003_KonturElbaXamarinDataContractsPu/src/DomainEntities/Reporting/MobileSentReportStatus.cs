/*
 * Sent report statuses with explicit values: Sent 0 through Rejected 6, then ReportingError 7 and
 * UnknownError 8.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public enum MobileSentReportStatus
    {
        Sent = 0,
        Success = 1,
        Processing = 2,
        Transmitted = 3,
        Accepted = 4,
        Approved = 5,
        Rejected = 6,
        ReportingError = 7,
        UnknownError = 8,
    }
}
