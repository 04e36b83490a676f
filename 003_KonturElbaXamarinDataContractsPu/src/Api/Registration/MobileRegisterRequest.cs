/*
 * Registration data made of a login, a password and a legal form, built either through the
 * three-argument constructor or empty and then filled through the setters.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration
{
    public class MobileRegisterRequest
    {
        /// <summary>
        /// Declared explicitly because declaring the three-argument constructor below removes the
        /// implicit parameterless one.
        /// </summary>
        public MobileRegisterRequest()
        {
        }

        public MobileRegisterRequest(string login, string password, MobileLegalFormType mobileLegalFormType)
        {
            Login = login;
            Password = password;
            this.LegalForm = mobileLegalFormType;
        }

        public string Login { get; set; }
        public string Password { get; set; }
        public MobileLegalFormType LegalForm { get; set; }
    }
}
