using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters
{
    /// <summary>
    /// Вложение в письме в ФНС
    /// </summary>
    public class MobileLetterAttachment
    {
        /// <summary>
        /// Идентификатор вложения. Является идентификатором <see cref="MobileFnsDocument"/>
        /// </summary>
        public Guid ContentId { get; set; }

        /// <summary>
        /// Имя вложения
        /// </summary>
        public string Name { get; set; }
    }
}
