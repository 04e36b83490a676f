/*
 * Product kinds 0 to 2, each with a Russian EnumMemberDesc caption. Product (0) is the default
 * value.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileProductType
    {
        [EnumMemberDesc("Товар")]
        Product = 0,
        [EnumMemberDesc("Услуга")]
        Service = 1,
        [EnumMemberDesc("Материал")]
        Material = 2,
    }
}
