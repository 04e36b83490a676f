/*
 * Request to register a demo account; it carries only the chosen legal form.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration
{
    public class MobileRegisterDemoRequest
    {
        public MobileLegalFormType LegalForm { get; set; }
    }
}
