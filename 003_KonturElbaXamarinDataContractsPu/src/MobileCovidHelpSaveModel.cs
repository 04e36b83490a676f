namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile
{
    /// <summary>
    /// Модель сохранения участия в флешмобе "От COVID-19 до почты"
    /// </summary>
    public class MobileCovidHelpSaveModel
    {
        /// <summary>
        /// Флаг, указывающий страдал пользователь COVID-19 или нет
        /// </summary>
        public bool Suffered { get; set; }
    }
}
