namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    /// <summary>
    /// Входные данные для экрана ошибки в процессе обработки: авторизация, загрузка документов и сведений, готовность и др. для СЗВМ
    /// </summary>
    public class SzvmProcessingErrorModelInputData
    {
        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string Heading { get; set; }

        /// <summary>
        /// Дополнительный текст.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Поведение для кнопки
        /// </summary>
        public SzvmProcessingErrorBehavior Behavior { get; set; }
    }
}
