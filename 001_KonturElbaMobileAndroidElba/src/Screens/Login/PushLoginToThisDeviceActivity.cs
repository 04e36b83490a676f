/*
 * Shows a push-login waiting screen that lists devices from DevicesList, lets the user report a
 * missing push or resend one, and switches blocks by the model's Phase (JustAsk, NoPush, Timeout).
 * OnActivityCreate finds the views, tints the counter image grey and dims the status bar. Bind
 * starts the model's WaitTimer when the view appears, and binds buttons, texts and visibilities to
 * the model. The State property's setter adds a cross-fade when the NoPush phase arrives.
 */
using Android.Graphics;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using View = Android.Views.View;
// ReSharper disable All
// ReSharper disable once CheckNamespace
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
    [NavigationBarHidden]
    [Android.App.Activity(
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class PushLoginToThisDeviceActivity : BaseElbaActivity<PushLoginToThisDeviceViewModel>
    {
        protected override bool ShowTopToolbarDivider => false;

        private Android.Widget.Button notGetPushButton;
        private Android.Widget.Button sendPushAgainButton;
        private SpecialTextView devicesListSpecialTextView;
        private SpecialTextView sendPushAgainTextView;
        private View sendPushAgainBlock;
        private Android.Widget.ImageView counterImageView;
        private View turnOnThisDeviceForAuthBlock;
        private Android.Widget.Button sendToThisPhoneButton;
        private Android.Widget.Button notSendToThisPhoneButton;
        private View mainBlock;
        /// <summary>
        /// Holds the last phase received from the binder; only the State property uses it.
        /// </summary>
        private PushLoginToThisDeviceViewModel.Phase state;
        private Android.Widget.Button closeButton;
        private View timeoutBlock;

        protected override int GetLayoutId()
        {
            return Resource.Layout.PushLoginToThisDevicePage;
        }

        protected override void OnActivityCreate()
        {
            this.notGetPushButton = this.FindViewById<Android.Widget.Button>(Resource.Id.notGetPushButton);
            this.devicesListSpecialTextView = this.FindViewById<SpecialTextView>(Resource.Id.devicesListSpecialTextView);
            this.sendPushAgainTextView = this.FindViewById<SpecialTextView>(Resource.Id.sendPushAgainTextView);
            this.sendPushAgainButton = this.FindViewById<Android.Widget.Button>(Resource.Id.sendPushAgainButton);
            this.sendPushAgainBlock = this.FindViewById(Resource.Id.sendPushAgainBlock);
            this.counterImageView = FindViewById<Android.Widget.ImageView>(Resource.Id.counterImageView);
            // SrcIn paints the counter image's drawn pixels in the grey colour while keeping the
            // image's transparency, so its shape is kept.
            this.counterImageView.SetColorFilter(this.GetColorObjectCrossplatform(Resource.Color.gray), Android.Graphics.PorterDuff.Mode.SrcIn);
            this.turnOnThisDeviceForAuthBlock = this.FindViewById(Resource.Id.turnOnThisDeviceForAuthBlock);
            this.sendToThisPhoneButton = this.FindViewById<Android.Widget.Button>(Resource.Id.sendToThisPhoneButton);
            this.notSendToThisPhoneButton = this.FindViewById<Android.Widget.Button>(Resource.Id.notSendToThisPhoneButton);
            this.mainBlock = this.FindViewById(Resource.Id.mainBlock);
            this.timeoutBlock = this.FindViewById(Resource.Id.timeoutBlock);
            this.closeButton = this.FindViewById<Android.Widget.Button>(Resource.Id.closeButton);
            var hiddenNavigationBarDimColorPushLoginColor = this.GetColorObjectCrossplatform(Resource.Color.hiddenNavigationBarDimColorPushLogin);
            // The status bar is dimmed once at creation, and this class never changes it back.
            this.Window.SetStatusBarColorCrossplatform(hiddenNavigationBarDimColorPushLoginColor);
        }

        public override void Bind(ModelBinder binder)
        {
            // WaitTimer is subscribed to OnViewDidAppear rather than called inside Bind. It
            // therefore runs each time the view appears, not when bindings are set up.
            binder.BindAction(action => this.OnViewDidAppear += action, () => this.Model.WaitTimer());
            // button clicks
            binder.BindAction(this.notGetPushButton.OnClick(), () => this.Model.NotGetPush());
            binder.BindAction(this.sendPushAgainButton.OnClick(), () => this.Model.SendPushAgain());
            binder.BindAction(this.sendToThisPhoneButton.OnClick(), () => this.Model.TurnOnPushToThisDevice());
            binder.BindAction(this.notSendToThisPhoneButton.OnClick(), () => this.Model.JustLogin());

            // bind view values
            binder.Bind(() => this.devicesListSpecialTextView.Text, () => this.Model.DevicesList);

            // bind styles
            binder.Bind(() => this.State, () => this.Model.State);

            // phases visibility
            binder.Bind(() => this.notGetPushButton.Visibility, () => (Model.State != PushLoginToThisDeviceViewModel.Phase.NoPush).ToVisible());
            // While ResendingInProgress is true, the resend block with CounterText is shown and
            // sendPushAgainButton is disabled. The button cannot be tapped again until the model
            // clears the flag.
            binder.Bind(() => this.sendPushAgainBlock.Visibility, () => (Model.ResendingInProgress).ToVisible());

            binder.Bind(() => this.sendPushAgainTextView.Text, () => this.Model.CounterText);
            binder.Bind(() => this.sendPushAgainButton.Enabled, () => this.Model.ResendingInProgress == false);
            // mainBlock is visible only in JustAsk, and turnOnThisDeviceForAuthBlock only in
            // NoPush. In Timeout neither is shown. notGetPushButton stays visible in every phase
            // except NoPush.
            binder.Bind(() => this.mainBlock.Visibility, () => (Model.State == PushLoginToThisDeviceViewModel.Phase.JustAsk).ToVisible());
            binder.Bind(() => this.turnOnThisDeviceForAuthBlock.Visibility, () => (Model.State == PushLoginToThisDeviceViewModel.Phase.NoPush).ToVisible());
            
            binder.BindAction(this.closeButton.OnClick(), () => this.Model.CloseScreen());
            // In Timeout, timeoutBlock shows alongside notGetPushButton, since that button is
            // hidden only in NoPush.
            binder.Bind(() => this.timeoutBlock.Visibility, () => (Model.State == PushLoginToThisDeviceViewModel.Phase.Timeout).ToVisible());
        }

        /// <summary>
        /// The setter stores the phase. Only on NoPush does it fade out mainBlock and
        /// notGetPushButton and fade in turnOnThisDeviceForAuthBlock, animating the same switch the
        /// visibility bindings make. Other phases just update the field.
        /// </summary>
        private PushLoginToThisDeviceViewModel.Phase State
        {
            get => state;
            set
            {
                this.state = value;
                if (value == PushLoginToThisDeviceViewModel.Phase.NoPush)
                {
                    this.mainBlock.FadeOut();
                    this.turnOnThisDeviceForAuthBlock.FadeIn();
                    this.notGetPushButton.FadeOut();
                }
            }
        }
    }
}
