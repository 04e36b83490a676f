/*
 * Shows a pre-login screen with buttons for logging in, registering and entering the demo, plus a
 * list of content cards supplied by the model. The injected image cache and UI-thread service go
 * into the card adapter, which OnActivityCreate builds. Bind assigns that adapter's click handler
 * and items, so OnActivityCreate has to run before Bind. Each time the activity resumes, the model
 * may show an alert.
 */
using Android.App;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using SimpleContainer.Infection;
using View = Android.Views.View;
// ReSharper disable All
// ReSharper disable once CheckNamespace

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
    [NavigationBarHidden]
    [Android.App.Activity(
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class PreloginActivity : BaseElbaActivity<PreloginViewModel>
    {
        /// <summary>
        /// Both injected services must already be set when OnActivityCreate runs, because it passes
        /// them straight into the adapter constructor.
        /// </summary>
        [Inject] 
        private readonly IInternetImagesCache internetImagesCache;

        [Inject] 
        private readonly Core.UI.IUiThread uiThread;

        private Android.Widget.Button loginButton;
        private Android.Widget.Button registrationButton;
        private Android.Widget.Button registrationDemoButton;
        private RecyclerView contentRecyclerView;
        private ElbaDashboardContentAdapter contentAdapter;

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(loginButton.OnClick(), () => Model.GoToLoginScreen());
            binder.BindAction(registrationButton.OnClick(), () => Model.Register());
            binder.BindAction(registrationDemoButton.OnClick(), () => Model.LoginToDemo());
            // The adapter has a single OnClick slot, and this assigns it rather than adding to it.
            // Any earlier handler is replaced, so a tapped IContentItem goes only to GoToContent.
            binder.BindAction<IContentItem>(action => this.contentAdapter.OnClick = action, item => Model.GoToContent(item));
            // The adapter's Items come from Model.Content through the binder rather than being set
            // directly in this activity.
            binder.Bind(() => this.contentAdapter.Items, () => Model.Content);
        }
        
        protected override int GetLayoutId()
        {
            return Resource.Layout.PreloginPage;
        }

        protected override void OnActivityCreate()
        {
            this.loginButton = this.FindViewById<Android.Widget.Button>(Resource.Id.loginButton);
            this.registrationButton = this.FindViewById<Android.Widget.Button>(Resource.Id.registrationButton);
            this.registrationDemoButton = this.FindViewById<Android.Widget.Button>(Resource.Id.registrationDemoButton);
            this.contentRecyclerView = this.FindViewById<RecyclerView>(Resource.Id.contentRecyclerView);

            this.contentAdapter = new ElbaDashboardContentAdapter(this.LayoutInflater, this.internetImagesCache, this.uiThread);
            this.contentRecyclerView.SetLayoutManager(new BaseLinearLayoutManager(this, true));
            this.contentRecyclerView.SetAdapter(this.contentAdapter);
            this.contentRecyclerView.AddItemDecoration(new HorizontalSpaceItemDecoration(8));
            // With nested scrolling turned off, an enclosing scroll container does the scrolling
            // instead of the list consuming the gesture.
            Android.Support.V4.View.ViewCompat.SetNestedScrollingEnabled(this.contentRecyclerView, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This runs on every resume, including returns from other screens. The
            // null-conditional skips the call while no model is attached.
            Model?.ShowAlertIfNeed();
        }
    }
}
