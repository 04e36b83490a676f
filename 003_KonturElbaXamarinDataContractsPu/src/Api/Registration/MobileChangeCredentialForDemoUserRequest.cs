/*
 * The new login and password to set for a demo user.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration
{
    public class MobileChangeCredentialForDemoUserRequest
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
