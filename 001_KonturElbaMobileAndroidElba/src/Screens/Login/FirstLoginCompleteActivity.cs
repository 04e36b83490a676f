/*
 * Shows the screen that follows the first login: an HTML text taken from the model and a button
 * that moves on to the next screen. Both views are found inside Bind rather than in
 * OnActivityCreate, so the fields are null until Bind has run.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Welcome;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[Activity(
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden, Theme = "@style/ElbaTheme")]
	[NavigationBarHidden]
	[NavigationBarWhite]
	public class FirstLoginCompleteActivity : BaseElbaActivity<FirstLoginCompleteViewModel>
	{
		private SpecialTextView textLabel;
		private Button goNextButton;

		protected override void OnActivityCreate()
		{
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.FirstLoginComplete_Layout;
		}

		public override void Bind(ModelBinder binder)
		{
			textLabel = FindViewById<SpecialTextView>(Resource.Id.FirstLoginComplete_TextView);
			goNextButton = FindViewById<Button>(Resource.Id.FirstLoginComplete_NextButton);
			// The text is bound through the label's Html property rather than Text, so markup in
			// Model.Text is rendered.
			binder.Bind(() => textLabel.Html, () => Model.Text);
			// Each click of the button calls Model.GoToNextScreen.
			binder.BindAction(goNextButton.OnClick(), () => Model.GoToNextScreen());
		}
	}
}
