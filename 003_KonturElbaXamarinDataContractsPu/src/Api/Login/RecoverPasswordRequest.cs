/*
 * Request carrying only the email address used for password recovery.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login
{
    public class RecoverPasswordRequest
    {
        public string Email { get; set; }
    }
}
