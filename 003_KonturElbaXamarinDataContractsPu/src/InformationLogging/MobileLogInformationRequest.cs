namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging
{
    /// <summary>
    /// Лог информация запроса от информационного сервера
    /// </summary>
    public class MobileLogInformationRequest
    {
        /// <summary>
        /// Версия операционной системы на устройстве
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// Версия мобильного приложения
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Тип события информационного сервера
        /// </summary>
        public MobileInformationEventType EventType { get; set; }

        /// <summary>
        /// Модель телефона
        /// </summary>
        public string PhoneModel { get; set; }

        /// <summary>
        /// Высота экрана
        /// </summary>
        public int ScreenHeight { get; set; }

        /// <summary>
        /// Ширина экрана
        /// </summary>
        public int ScreenWidth { get; set; }

        /// <summary>   
        /// Диагональ экрана, дюйм
        /// </summary>
        public decimal? Diagonal { get; set; }

        /// <summary>
        /// Идентификатор устройства на котором установлено приложение
        /// </summary>
        public string DeviceHardwareId { get; set; }
    }
}
