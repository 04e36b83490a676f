/*
 * Lets the user pick a form of money from a fullscreen list with search hidden. The row adapter
 * also receives the legal form of the current organization, taken from the injected repository.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MobileFormOfMoneyForComboboxActivity : BaseFullscreenComboboxActivity<MobileFormOfMoney>
    {
        [Inject]
        private OrganizationRepository organizationRepository;

        protected override bool showSearch => false;

        protected override BaseFullscreenComboboxListAdapter<MobileFormOfMoney> GetAdapter()
        {
            // The organization is read from the repository each time the adapter is built, so the
            // legal form reflects the stored organization at that moment.
            return new FormOfMoneyComboboxFullscreenAdapter(organizationRepository.Get().LegalForm,
                LayoutInflater, Model.Items);
        }
    }
}
