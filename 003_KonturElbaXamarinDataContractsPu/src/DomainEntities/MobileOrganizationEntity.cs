using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    /// <summary>
    /// Базовый класс для сущностей, принадлежащих организации. 
    /// </summary>
    public abstract class MobileOrganizationEntity : MobileEntity
    {
        /// <summary>
        /// Идентификатор организации. 
        /// </summary>
        public Guid OrganizationId { get; set; }
    }
}
