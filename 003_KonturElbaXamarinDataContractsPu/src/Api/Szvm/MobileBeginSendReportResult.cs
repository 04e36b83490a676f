namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm
{
    /// <summary>
    /// Result of starting a report send; Saga is the handle the later steps refer to.
    /// </summary>
    public class MobileBeginSendReportResult
    {
        /// <summary>
        /// Values start at 1, so a default 0 received from the wire matches no defined status.
        /// </summary>
        public enum BeginSendStatus
        {
            /// <summary>
            /// Все успешёшки
            /// </summary>
            Success = 1,
            /// <summary>
            /// Кошерные не смогли получить необходимую информацию из облака
            /// </summary>
            CloudUnavailable = 2,
            /// <summary>
            /// Кошерные не смогли отправить отчет в нужном формате
            /// </summary>
            EvrikaIsUnavailable = 3,

            SzvmError = 4,
            TaskRejectedOrNotExists = 5,
        }

        public BeginSendStatus Status { get; set; }

        public string Saga { get; set; }
    }
}
