using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure
{
    /// <summary>
    /// Describes a server-side exception as sent to the mobile client, identified by an error
    /// number rather than by the message text.
    /// </summary>
    public class MobileServerExceptionDescriptor
    {
        /// <summary>
        /// Номер ошибки
        /// </summary>
        public string ErrorNumber { get; set; }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Тип
        /// </summary>
        public Type Type { get; set; }
    }
}
