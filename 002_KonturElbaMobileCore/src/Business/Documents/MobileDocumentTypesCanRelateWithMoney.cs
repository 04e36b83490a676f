using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Document types that payments can be linked to: bills. Incoming money pays own bills,
    /// outgoing money pays the bills of suppliers.
    /// </summary>
    public static class MobileDocumentTypesCanRelateWithMoney
    {
        public static readonly MobileDocumentType[] IncomingTypes =
        {
            MobileDocumentType.IncomingBill
        };

        public static readonly MobileDocumentType[] AllTypes =
        {
            MobileDocumentType.Bill,
            MobileDocumentType.IncomingBill
        };
    }
}
