/*
 * Fullscreen combobox screen for picking an optional document status, with no search field. The
 * base activity supplies Model, whose items feed the adapter. AnyAdditionalObject must hold a
 * boxed bool, or the cast throws. That bool decides whether the adapter shows its extra bottom
 * text on the last row.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
	[InnerPageStyle(null)]
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		WindowSoftInputMode = SoftInput.AdjustPan)]
	public class MobileDocumentStatusForComboboxActivity : BaseFullscreenComboboxActivity<MobileDocumentStatus?>
	{
		protected override bool showSearch => false;

		protected override BaseFullscreenComboboxListAdapter<MobileDocumentStatus?> GetAdapter()
		{
			return new MobileDocumentStatusForComboboxFullscreenAdapter(LayoutInflater, Model.Items,
				(bool) Model.AnyAdditionalObject);
		}
	}
}
