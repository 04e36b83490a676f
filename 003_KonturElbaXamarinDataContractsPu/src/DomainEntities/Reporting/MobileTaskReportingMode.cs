/*
 * Task reporting modes with explicit values 0 to 4, Manual through MobileOrEmployers.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public enum MobileTaskReportingMode
    {
        Manual = 0,
        Reporting = 1,
        Payment = 2,
        Mobile = 3,
        MobileOrEmployers = 4,
    }
}
