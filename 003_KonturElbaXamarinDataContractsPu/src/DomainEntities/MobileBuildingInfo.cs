/*
 * House and building identification held as free strings: a KLADR identifier plus a type/number
 * pair for the house and another for the building.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileBuildingInfo
    {
        public string KladrHouseIdentifier { get; set; }

        public string HouseType { get; set; }

        public string HouseNumber { get; set; }

        public string BuildingType { get; set; }

        public string BuildingNumber { get; set; }
    }
}
