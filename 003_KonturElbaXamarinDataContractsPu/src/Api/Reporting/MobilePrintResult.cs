/*
 * Reports whether a printout is ready and how many pages it has.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting
{
    public class MobilePrintResult
    {
        public bool IsReady { get; set; }
        public int PagesCount { get; set; }
    }
}
