/*
 * Login and password sent together with an identifier of the device hardware.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login
{
    public class MobileLoginRequest
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string DeviceHardwareId { get; set; }
    }
}
