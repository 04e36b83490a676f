/*
 * Describes a locality as one object, with its own FIAS id, code, name, level and type. It then
 * breaks the locality down into region, district, city, settlement and planning-structure levels,
 * each with a name, a type and a nullable FIAS Guid. Codes are kept as strings per level, and
 * OKATO values appear both per level and once as a general value alongside OKTMO and the zip code.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    /// <summary>
    /// Информация о местоположении (адресные объекты регионов, районов, городов и населённых пунктов)
    /// </summary>
    public class MobileLocationInfo
    {

        /// <summary>
        /// This field and the four after it describe the object itself; the fields that follow
        /// split it by level.
        /// </summary>
        public Guid? FiasId { get; set; }

        public string AddressCode { get; set; }

        public string Name { get; set; }

        public MobileKonturFiasAddressObjectLevel? FiasLevel { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Each level pairs a name with a nullable FIAS Guid, so any level can be absent, for
        /// example a city with no district.
        /// </summary>
        public string Region { get; set; }

        public Guid? RegionFiasId { get; set; }

        public string District { get; set; }

        public Guid? DistrictFiasId { get; set; }

        public string City { get; set; }

        public Guid? CityFiasId { get; set; }

        public string CityType { get; set; }

        public string Settlement { get; set; }

        public Guid? SettlementFiasId { get; set; }

        public string RegionType { get; set; }
    
        public string DistrictType { get; set; }

        public string LocalityType { get; set; }
        
        public string RegionCode { get; set; }

        public string DistrictCode { get; set; }

        public string CityCode { get; set; }

        public string LocationCode { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Location, district and region each have their own OKATO, separate from the plain OKATO
        /// below.
        /// </summary>
        public string LocationOKATO { get; set; }

        public string DistrictOKATO { get; set; }

        public string RegionOKATO { get; set; }
        
        public string OKATO { get; set; }

        public string OKTMO { get; set; }

        /// <summary>
        /// Planning-structure level: a nullable FIAS Guid with name, code and type strings.
        /// </summary>
        public Guid? PlanningStructureFiasId { get; set; }

        public string PlanningStructure { get; set; }

        public string PlanningStructureCode { get; set; }

        public string PlanningStructureType { get; set; }
    }
}
