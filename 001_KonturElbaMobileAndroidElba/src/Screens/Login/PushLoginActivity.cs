/*
 * Drives the push-login approval screen from the model's Phase. Each phase has its own block
 * (question, progress, success, wrong code, cancelled, timeout), and entering some phases also
 * cross-fades between blocks. OnActivityCreate looks up every view and loads the dim colour. Bind
 * then wires seven buttons to Approve, Decline, CloseScreen and ChangePassword, and binds text,
 * visibility and the dialog backdrop to the model. The private State and
 * dialogsBackgroundVisibility properties serve as binding targets whose setters have side effects:
 * fade animations and status-bar colour changes.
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
    public class PushLoginActivity : BaseElbaActivity<PushLoginViewModel>
    {
        private Android.Widget.Button noButton;
        private Android.Widget.Button yesButton;
        
        private View textBlock;
        private View successBlock;
        private View progressBarBlock;
        /// <summary>
        /// Holds the last phase pushed in by the binder; only the State property reads or writes
        /// it.
        /// </summary>
        private PushLoginViewModel.Phase state;
        private View errorBlock;
        private Android.Widget.Button noErrorButton;
        private Android.Widget.Button yesErrorButton;
        private View cancelBlock;
        private Android.Widget.Button changePasswordButton;
        private Android.Widget.Button noChangePasswordButton;
        private Android.Widget.TextView mainTextView;
        private View timeoutBlock;
        private Android.Widget.Button closeButton;
        private Android.Widget.TextView errorTextView;
        private View dialogsBackground;
        /// <summary>
        /// The status-bar colour used while the dialog backdrop is shown, loaded in
        /// OnActivityCreate.
        /// </summary>
        private Android.Graphics.Color dimColorPushLogin;

        protected override bool ShowTopToolbarDivider => false;

        protected override int GetLayoutId()
        {
            return Resource.Layout.PushLoginPage;
        }

        protected override void OnActivityCreate()
        {
            // This is loaded before Bind, because the dialogsBackgroundVisibility setter can use
            // it as soon as the binder pushes its first value.
            dimColorPushLogin = this.GetColorObjectCrossplatform(Resource.Color.hiddenNavigationBarDimColorPushLogin);
            this.noButton = this.FindViewById<Android.Widget.Button>(Resource.Id.noButton);
            this.yesButton = this.FindViewById<Android.Widget.Button>(Resource.Id.yesButton);
            this.mainTextView = this.FindViewById<Android.Widget.TextView>(Resource.Id.mainTextView);
            this.textBlock = this.FindViewById(Resource.Id.textBlock);
            this.successBlock = this.FindViewById(Resource.Id.successBlock);
            this.progressBarBlock = this.FindViewById(Resource.Id.progressBarBlock);
            this.errorBlock = this.FindViewById(Resource.Id.errorBlock);
            this.noErrorButton = this.FindViewById<Android.Widget.Button>(Resource.Id.noErrorButton);
            this.yesErrorButton = this.FindViewById<Android.Widget.Button>(Resource.Id.yesErrorButton);
            this.cancelBlock = this.FindViewById(Resource.Id.cancelBlock);
            this.changePasswordButton = this.FindViewById<Android.Widget.Button>(Resource.Id.changePasswordButton);
            this.noChangePasswordButton = this.FindViewById<Android.Widget.Button>(Resource.Id.noChangePasswordButton);
            this.timeoutBlock = this.FindViewById(Resource.Id.timeoutBlock);
            this.closeButton = this.FindViewById<Android.Widget.Button>(Resource.Id.closeButton);
            this.errorTextView = this.FindViewById<Android.Widget.TextView>(Resource.Id.errorTextView);
            this.dialogsBackground = this.FindViewById(Resource.Id.dialogsBackground);
        }

        public override void Bind(ModelBinder binder)
        {
            // button clicks
            binder.BindAction(this.yesButton.OnClick(), () => this.Model.Approve());
            // The error block's yes button approves just like the main yes button, so approval can
            // be retried from the wrong-code phase. Its no button closes the screen rather than
            // declining.
            binder.BindAction(this.yesErrorButton.OnClick(), () => this.Model.Approve());
            binder.BindAction(this.noButton.OnClick(), () => this.Model.Decline());
            binder.BindAction(this.noErrorButton.OnClick(), () => this.Model.CloseScreen());
            binder.BindAction(this.noChangePasswordButton.OnClick(), () => this.Model.CloseScreen());
            binder.BindAction(this.changePasswordButton.OnClick(), () => this.Model.ChangePassword());
            binder.BindAction(this.closeButton.OnClick(), () => this.Model.CloseScreen());

            // bind styles
            binder.Bind(() => this.State, () => this.Model.State);

            // bind view values
            binder.Bind(() => this.mainTextView.Text, () => Model.Question);
            
            // phases visibility
            binder.Bind(() => this.textBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.CodeShows).ToVisible());
            // Each block is visible only while Model.State equals its own phase, so at most one of
            // these six blocks is shown. For example, State CodeFollow shows only progressBarBlock
            // and hides the other five.
            binder.Bind(() => this.progressBarBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.CodeFollow).ToVisible());
            binder.Bind(() => this.successBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.CodeCorrect).ToVisible());
            binder.Bind(() => this.errorBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.CodeWrong).ToVisible());
            binder.Bind(() => this.cancelBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.Cancelled).ToVisible());
            binder.Bind(() => this.timeoutBlock.Visibility, () => (Model.State == PushLoginViewModel.Phase.PushTimeout).ToVisible());
            
            // dialogsBackground
            binder.Bind(() => this.dialogsBackgroundVisibility, () => this.Model.ShowDialogBackground);

            // errorText
            binder.Bind(() => this.errorTextView.Text, () => this.Model.ErrorText);
        }

        /// <summary>
        /// Binding target for the dialog backdrop. Reading it reports whether the view is visible.
        /// Writing it shows or hides the view and switches the status bar between the dim colour
        /// and statusBarColorNormal, so the bar matches the backdrop.
        /// </summary>
        private bool dialogsBackgroundVisibility
        {
            get { return this.dialogsBackground.Visibility == Android.Views.ViewStates.Visible; }
            set {
                this.dialogsBackground.Visibility = value.ToVisible();
                // For example, ShowDialogBackground true gives dimColorPushLogin, and false gives
                // statusBarColorNormal.
                this.Window.SetStatusBarColorCrossplatform(value ? this.dimColorPushLogin : this.statusBarColorNormal);
            }
        }

        /// <summary>
        /// The setter stores the phase. For three phases it also fades out the block being left and
        /// fades in the block being entered. Every other phase only updates the field and relies on
        /// the visibility bindings in Bind.
        /// </summary>
        private PushLoginViewModel.Phase State
        {
            get => state;
            set
            {
                this.state = value;
                // On CodeCorrect the success block replaces the progress indicator, not the
                // question block.
                if (value == PushLoginViewModel.Phase.CodeCorrect)
                {
                    this.progressBarBlock.FadeOut();
                    this.successBlock.FadeIn();
                }

                // Cancelled and PushTimeout both fade out textBlock, the question block, and fade
                // in their own block.
                if (value == PushLoginViewModel.Phase.Cancelled)
                {
                    this.textBlock.FadeOut();
                    this.cancelBlock.FadeIn();
                }

                if (value == PushLoginViewModel.Phase.PushTimeout)
                {
                    this.textBlock.FadeOut();
                    this.timeoutBlock.FadeIn();
                }
            }
        }
    }
}
