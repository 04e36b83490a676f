/*
 * Certificate kinds 0 to 4, then NoCertificate at 10 and Russian at 11. Values 5 to 9 are unused.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileCertificateType
    {
        Representative = 0,
        Self = 1,
        Cloud = 2,
        Hardware = 3,
        Dss = 4,
        NoCertificate = 10,

        Russian = 11,
    }

}
