/*
 * Abstract base for the detail screens of a news item: it looks up a title and two buttons in the
 * layout and binds them to the shared detail view model, so subclasses only add their own content.
 * Bind reads the view fields, so OnActivityCreate must fill them before Bind runs. The text
 * subclass calls both base methods first and then adds its own views and bindings.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    [NavigationBarWhite]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public abstract class WhatsNewDetailBaseActivity<T> : BaseElbaActivity<T> where T : WhatsNewDetailBaseViewModel
    {
		protected SpecialTextView TitleTextView;
		protected LinearLayout ButtonsBlock;
		protected Button TryButton;
		protected Button AllWhatsNewButton;

		protected override bool ShowTopToolbarDivider => false;

		public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => TitleTextView.Text, () => Model.CustomTitle);

		    // The try button's visibility, label and click all come from the model, and a click
		    // runs Model.TryButtonClick through the binder.
		    binder.Bind(() => TryButton.Visibility, () => Model.IsTryButtonVisible.ToVisible());
		    binder.Bind(() => TryButton.Text, () => Model.TryButtonText);
		    binder.BindAction(TryButton.OnClick(), Model.TryButtonClick);

		    binder.Bind(() => AllWhatsNewButton.Visibility, () => Model.IsAllWhatsNewButtonVisible.ToVisible());
			binder.BindAction(AllWhatsNewButton.OnClick(), Model.AllWhatsNewButtonClick);
        }

        protected override void OnActivityCreate()
        {
			TitleTextView = FindViewById<SpecialTextView>(Resource.Id.WhatsNewTitle);
			ButtonsBlock = FindViewById<LinearLayout>(Resource.Id.ButtonsBlock);
			TryButton = FindViewById<Button>(Resource.Id.TryButton);
			AllWhatsNewButton = FindViewById<Button>(Resource.Id.AllWhatsNewButton);
        }
    }
}
