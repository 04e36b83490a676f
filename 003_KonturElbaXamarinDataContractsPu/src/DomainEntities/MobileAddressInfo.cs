/*
 * Structured address made of a MobileLocationInfo for the locality part plus street, house,
 * building and room details. FIAS ids are nullable Guids, and postal and statistical codes are
 * strings.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileAddressInfo
    {
        public MobileLocationInfo LocationInfo { get; set; }

        public string StreetName { get; set; }

        public string StreetType { get; set; }
        
        public Guid? StreetFiasId { get; set; }

        public Guid? HouseFiasId { get; set; }
        
        public string StreetAddressCode { get; set; }

        public string HouseText { get; set; }

        public MobileBuildingInfo BuildingInfo { get; set; }

        public MobileRoomType RoomType { get; set; }

        public string RoomNumber { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Marked Obsolete, so referencing it draws a build warning; OKTMO below carries no such
        /// mark.
        /// </summary>
        [Obsolete("Все задачи, которым нужен был ОКАТО, уже закрыты")]
        public string OKATO { get; set; }

        public string OKTMO { get; set; }
    }
}
