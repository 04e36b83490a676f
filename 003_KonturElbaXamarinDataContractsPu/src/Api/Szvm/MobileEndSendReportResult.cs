/*
 * Outcome of finishing a report send, with the URL of the sent report.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm
{
    public class MobileEndSendReportResult
    {
        public enum ResultType
        {
            Success = 1,
            CloudUnavailable = 2,
            WrongCode = 3,
            NeedNewCode = 4,

            SzvmExceptionBeforeSmsSent = 5,

            /// <summary>
            /// SmsExpired equals NeedNewCode, both being 4, so the two results cannot be told apart
            /// at runtime.
            /// </summary>
            SmsExpired = NeedNewCode,
        }

        public ResultType Result { get; set; }
        
        public string SentReportUrl { get; set; }
    }
}
