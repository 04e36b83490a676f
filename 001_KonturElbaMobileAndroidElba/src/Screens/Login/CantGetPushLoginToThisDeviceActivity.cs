/*
 * Android screen backed by CantGetPushLoginToThisDeviceViewModel. OnActivityCreate looks up the
 * resend button, support button, counter block, counter text and counter image, and tints the
 * image. Bind then wires these views to the model. The resend button calls SendPushAgain and is
 * disabled while ResendingInProgress is true, the support button calls Support, and the counter
 * block and text follow ShowCounter and CounterText.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[InnerPageStyle]
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class CantGetPushLoginToThisDeviceActivity : BaseElbaActivity<CantGetPushLoginToThisDeviceViewModel>
	{
		private Button sendPushAgainButton;
		private Button supportButton;
		private View sendPushAgainBlock;
		private SpecialTextView sendPushAgainTextView;
		private ImageView counterImageView;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivityFindMyPushLogin;
		}

		protected override void OnActivityCreate()
		{
			sendPushAgainButton = FindViewById<Button>(Resource.Id.sendPushAgainButton);
			supportButton = FindViewById<Button>(Resource.Id.supportButtonForCantGetPush);
			sendPushAgainTextView = FindViewById<SpecialTextView>(Resource.Id.sendPushAgainTextView);
			sendPushAgainBlock = FindViewById(Resource.Id.sendPushAgainBlock);
			counterImageView = FindViewById<ImageView>(Resource.Id.desactiveCounter);
			// SrcIn keeps the image's alpha shape and paints all of it in elbaBlue.
			counterImageView.SetColorFilter(UIHelpersAndroid.GetColorObjectCrossplatform(this, Resource.Color.elbaBlue), PorterDuff.Mode.SrcIn);
		}

		public override void Bind(ModelBinder binder)
		{
			// Subscribing to OnViewDidAppear makes WaitTimer start each time that event fires, not
			// once at bind time.
			binder.BindAction(action => OnViewDidAppear += action, async () => await Model.WaitTimer());
			binder.BindAction(sendPushAgainButton.OnClick(), async () => await Model.SendPushAgain());
			binder.BindAction(supportButton.OnClick(), () => Model.Support());
			binder.Bind(() => sendPushAgainBlock.Visibility, () => Model.ShowCounter.ToVisible());
			binder.Bind(() => sendPushAgainTextView.Text, () => Model.CounterText);
			// Written as a comparison with false, so the button is enabled exactly when no resend
			// is running.
			binder.Bind(() => sendPushAgainButton.Enabled, () => Model.ResendingInProgress == false);
		}
	}
}
