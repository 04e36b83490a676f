/*
 * File format choice: PDF is 0 and TEXT is 1, each with one alias.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public enum MobileDownloadBankPayRequestFileType
    {
        PDF = 0,
        TEXT = 1,

        Pdf = PDF,
        OneCtoKl = TEXT,
    }
}
