using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    /// <summary>
    /// Состояние "Что нового"
    /// </summary>
    public class MobileWhatsNewItemState : MobileUserEntity
    {
        /// <summary>
        /// Id "Что нового"
        /// </summary>
        public Guid WhatsNewId { get; set; }

        /// <summary>
        /// Признак, является ли "Что нового" прочитанным
        /// </summary>
        public bool IsRead { get; set; }
    }
}
