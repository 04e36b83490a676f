/*
 * Base screen for waiting on a signing confirmation. OnActivityCreate finds the views, Bind ties
 * each of them to a DssViewModel property or action, and the model redraws everything through the
 * ReloadView delegate it gets from the binder. Polling is started in OnResume and stopped in
 * OnPause. The back key is handed to the model through OnBackClick instead of closing the screen.
 * The private properties AnimationState and BackButtonVisible receive bound values and turn them
 * into view changes.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DSS
{
    /// <summary>
    /// Shared base for the signing screens that wait for the confirmation in myDSS; T supplies the
    /// texts and the server calls. The model polls the operation while the screen is in front and
    /// reloads the view on every state it sets.
    /// </summary>
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    [NavigationBarWhite]
    public abstract class DssActivity<T> : BaseElbaActivity<T> where T : DssViewModel
    {
        /// <summary>
        /// Filled in OnActivityCreate; Bind and the AnimationState setter use these views and need
        /// them set.
        /// </summary>
        private ProgressBar progressBar;
        private ImageView animationImageView;
        private SpecialTextView titleSpecialTextView;
        private SpecialTextView textSpecialTextView;
        private View logoBlock;
        private ImageView logoImageView;
        private ImageView disabledLogoImageView;
        private SpecialTextView additionalTextSpecialTextView;
        private View buttonsBlock;
        private Button completeButton;
        private Button goToTaskListButton;
        private Button needHelpButton;

        /// <summary>
        /// Back goes to the model, which decides whether the screen may close and what happens to
        /// the operation.
        /// </summary>
        public event Action OnBackClick = delegate { };

        protected override bool ShowTopToolbarDivider => false;

        protected override int GetLayoutId() => Resource.Layout.activity_dss;

        protected override void OnActivityCreate()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.dssProgressBar);
            animationImageView = FindViewById<ImageView>(Resource.Id.dssAnimationImageView);
            titleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.dssTitleTextView);
            textSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.dssTextView);
            logoBlock = FindViewById(Resource.Id.dssLogoBlock);
            logoImageView = FindViewById<ImageView>(Resource.Id.dssLogoImageView);
            disabledLogoImageView = FindViewById<ImageView>(Resource.Id.dssDisabledLogoImageView);
            additionalTextSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.dssAdditionalTextView);
            buttonsBlock = FindViewById(Resource.Id.dssButtonsBlock);
            completeButton = FindViewById<Button>(Resource.Id.dssCompleteButton);
            goToTaskListButton = FindViewById<Button>(Resource.Id.dssGoToTaskListButton);
            needHelpButton = FindViewById<Button>(Resource.Id.dssNeedHelpButton);
        }

        public override void Bind(ModelBinder binder)
        {
            // Handing the binder's ScatterOnUiThread to the model lets each reload the model asks
            // for push every binding below to its view.
            Model.ReloadView = binder.ScatterOnUiThread;

            binder.Bind(() => titleSpecialTextView.Text, () => Model.ScreenTitle);
            // The text may carry a link to the support chat, so it is set as HTML and a tap on it
            // asks the model for the chat.
            binder.Bind(() => textSpecialTextViewHtml, () => Model.Text);
            binder.BindAction(textSpecialTextView.OnClick(), () => Model.GoToSupport());
            binder.Bind(() => additionalTextSpecialTextView.Text, () => Model.AdditionalText);
            // The extra text is hidden whenever the model has none.
            binder.Bind(() => additionalTextSpecialTextView.Visibility, () => (Model.AdditionalText != null).ToVisible());
            binder.BindAction(additionalTextSpecialTextView.OnLongClick(), () => Model.AdditionalTextLongClick());

            // Goes through the private AnimationState property, which switches between the
            // progress bar and the result picture.
            binder.Bind(() => AnimationState, () => Model.AnimationState);
            binder.Bind(() => logoBlock.Visibility, () => Model.ShowDssLogoUnderText.ToVisible());
            binder.Bind(() => logoImageView.Visibility, () => Model.ShowDssLogo.ToVisible());
            binder.Bind(() => disabledLogoImageView.Visibility, () => Model.ShowDssDisabledLogo.ToVisible());

            binder.Bind(() => buttonsBlock.Visibility, () => Model.ShowButtons.ToVisible());
            binder.Bind(() => completeButton.Text, () => Model.CompleteButtonTitle);
            // The complete and go-to-task-list buttons depend on one flag in opposite ways, so
            // exactly one of the two is shown.
            binder.Bind(() => completeButton.Visibility, () => (!Model.ShowGotoToTaskListCompleteButton).ToVisible());
            binder.Bind(() => goToTaskListButton.Visibility, () => Model.ShowGotoToTaskListCompleteButton.ToVisible());
            binder.Bind(() => needHelpButton.Visibility, () => Model.ShowNeedHelpButton.ToVisible());
            // Goes through BackButtonVisible, which also shows or hides the toolbar's back arrow.
            binder.Bind(() => BackButtonVisible, () => Model.ShowBackButton);

            binder.BindAction(completeButton.OnClick(), () => Model.CompleteButtonClick());
            binder.BindAction(goToTaskListButton.OnClick(), () => Model.GotoToTaskListCompleteButtonClick());
            binder.BindAction(needHelpButton.OnClick(), () => Model.GoToNeedHelp());
            // The model's back handler is attached to OnBackClick, which OnBackPressed raises.
            binder.BindAction(action => OnBackClick += action, () => Model.BackButtonClick());
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Polling starts each time the screen comes to the front and is stopped again in
            // OnPause; the null check covers a model that is not set yet.
            Model?.StartPolling();
        }

        protected override void OnPause()
        {
            base.OnPause();
            Model?.StopPolling();
        }

        /// <summary>
        /// OnBackClick starts with an empty delegate, so raising it here never meets a null event.
        /// </summary>
        public override void OnBackPressed()
        {
            // The base method is not called: the model closes the screen when it allows it.
            OnBackClick();
        }

        private bool backButtonVisible;

        private bool BackButtonVisible
        {
            get => backButtonVisible;
            set
            {
                backButtonVisible = value;
                // ShowBackArrow is called on every set, even when the value did not change.
                ShowBackArrow(value);
            }
        }

        private DssAnimationState animationState;

        /// <summary>
        /// The running operation shows the progress; its outcomes show their picture.
        /// </summary>
        private DssAnimationState AnimationState
        {
            get => animationState;
            set
            {
                animationState = value;
                // Loop shows only the progress bar, and None shows neither. Every other state
                // shows the picture, which keeps its previous image for a state the switch does
                // not list.
                progressBar.Visibility = (value == DssAnimationState.Loop).ToVisible();
                switch (value)
                {
                    case DssAnimationState.Check:
                        animationImageView.SetImageResource(Resource.Drawable.completed);
                        break;
                    case DssAnimationState.Warning:
                        animationImageView.SetImageResource(Resource.Drawable.cert_error);
                        break;
                    case DssAnimationState.Fail:
                    // Both failure states use the same picture.
                    case DssAnimationState.FailGrey:
                        animationImageView.SetImageResource(Resource.Drawable.error);
                        break;
                }

                animationImageView.Visibility = (value != DssAnimationState.None && value != DssAnimationState.Loop).ToVisible();
            }
        }

        private string textSpecialTextViewHtml
        {
            get => textSpecialTextView.Html;
            // Set through SetHtmlWithLinks so the links in the text can be tapped.
            set => textSpecialTextView.SetHtmlWithLinks(value);
        }
    }
}
