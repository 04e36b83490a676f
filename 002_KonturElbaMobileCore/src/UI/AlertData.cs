namespace Kontur.Elba.Mobile.Core.UI
{
    public class AlertData
    {
        public AlertData()
        {
        }

        /// <summary>
        /// An alert of one text with no title, as AlertActionResult(string) shows it.
        /// </summary>
        public AlertData(string message)
        {
            Message = message;
        }

        public AlertData(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Message { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Shared alert for offline edits: the message says changes stay in the app and reach the
        /// system on the next data refresh.
        /// </summary>
        public static readonly AlertData NoNetwork = new AlertData("Нет соединения с интернетом", "Изменения сохранены в приложении и будут отражены в системе при обновлении данных");
    }
}
