/*
 * Holds a fixed set of four document types in one static array shared by every caller, with no
 * lookup logic.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public static class MobileDocumentTypesForWarehouseOnly
    {
        public static readonly MobileDocumentType[] Types = {
            MobileDocumentType.AcceptanceAct,
            MobileDocumentType.WriteOffAct,
            MobileDocumentType.ImprestReport,
            MobileDocumentType.RetailReport
        };
    }
}
