using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure
{
    /// <summary>
    /// Описатель критической ошибки запроса
    /// </summary>
    public class MobileClientFatalErrorDescriptor
    {
        /// <summary>
        /// Логин пользователя
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Идентификатор абонента
        /// </summary>
        public Guid? AbonentId { get; set; }

        /// <summary>
        /// Идентификатор организации
        /// </summary>
        public Guid? OrganizationId { get; set; }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Трейс вызова
        /// </summary>
        public string Stacktrace { get; set; }

        /// <summary>
        /// Информация о системе
        /// </summary>
        public string SystemInfo { get; set; }
    }
}
