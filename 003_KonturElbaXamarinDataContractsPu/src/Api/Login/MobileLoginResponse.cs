/*
 * Carries the outcome of a mobile login attempt: a result code, an error message, the session,
 * names of other phones, a saga token and the user type.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.AccessControl;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login
{
    public class MobileLoginResponse
    {
        /// <summary>
        /// Later members get explicit numbers, so Success, InvalidPassword and Fail are 0, 1 and 2
        /// implicitly, and SMS through NoAccess are 4 to 8.
        /// </summary>
        public enum Result
        {
            // api/login
            Success,
            InvalidPassword,
            Fail,
            // api/login/withsms
            SMS = 4,
            // api/login/withpush
            Push = 5,
            // api/login/withsms/confirm or api/login/withpush/confirm
            Timeout = 6,

            TrustedPushNotAcceptedError = 7,
            NoAccess = 8,

            /// <summary>
            /// The aliases add no new numbers; each one equals an earlier member, so Error and
            /// NeedToWaitPushAnswer are both 5, like Push, and compare equal to it.
            /// </summary>
            Ok = Success,
            Failure = InvalidPassword,
            Error = Push,
            NeedCodeSms = SMS,
            NeedToWaitPushAnswer = Push,
            TimeoutError = Timeout,
        }

        public Result AuthenticationResult { get; set; }
        public string ErrorMessage { get; set; }
        public MobileSession Session { get; set; }
        public string[] OtherPhonesNames { get; set; }
        public string SagaToken { get; set; }
        public MobileUserType UserType { get; set; }
    }
}
