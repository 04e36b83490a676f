/*
 * Base screen for view models bound through a ModelBinder. On creation it takes the pending
 * ViewContext, injects its dependencies from the container, inflates the subclass layout and binds
 * it. It then maps Android lifecycle callbacks to cross-platform appear and disappear events.
 * Subclasses supply the layout id, OnActivityCreate setup and Bind; the base wires Bind plus an
 * initial Scatter to ViewConstructed and scatters again on later resumes. OnStart and OnStop keep
 * a shared count of started screens in PinCodeService, so the pin-code check runs only when the
 * app returns to the foreground.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Shared;
using Infection = SimpleContainer.Infection;
using ScreenOrientation = Kontur.Elba.Mobile.Core.ModelBinding.View.ScreenOrientation;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public abstract class BaseElbaActivity<TModel> :
        WithFabActivity,
        IPage<TModel>,
        IBaseElbaActivity
        where TModel : ElbaViewModel

    {
        /// <summary>
        /// Members marked Inject stay null until Container.BuildUp runs in OnCreate, so nothing may
        /// use them before that; an activity that returns early during a restore never receives
        /// them.
        /// </summary>
        [Infection.Inject]
        protected ScreenNavigator screenNavigator;
        
        [Infection.Inject]
        protected ExceptionsHandler exceptionsHandler { get; set; }

        [Infection.Inject]
        protected readonly PinCodeService pinCodeService;

        [Infection.Inject]
        private readonly FileSharingPermissionChecker fileSharingPermissionChecker;

        [Infection.Inject]
        private readonly CloseScreenAndShowAlertResultDataProvider closeScreenAndShowAlertResultDataProvider;

        [Infection.Inject]
        private readonly PinCodeSettingsStore pinCodeSettingsStore;

        [Infection.Inject]
        private readonly FilesAttachService filesAttachService;

        [Infection.Inject]
        protected readonly DemoRegistrationBlockHelper demoRegistrationBlockHelper;

        protected TModel Model { get; private set; }

        /// <summary>
        /// firstTimeResumed skips the scatter on the first OnViewDidAppear, and
        /// isFirstOnResumeOccurs skips the one in OnResume the first time, because ViewConstructed
        /// has just scattered the model.
        /// </summary>
        private bool firstTimeResumed;
        private bool isFirstOnResumeOccurs;
        protected ViewContext viewContext;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Forwards grant results to the permission checker, which matches them by request
            // code.
            fileSharingPermissionChecker.SetResult(requestCode, grantResults);
        }

        protected override async void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Picked-file results go to the attach service, which decides by request code whether
            // they belong to it.
            await filesAttachService.SetResult(requestCode, data);
        }

        protected string Subtitle
        {
            get => Toolbar.Subtitle;
            set => Toolbar.Subtitle = value;
        }

        public virtual bool OnMenuItemActionCollapse(IMenuItem item) => false;

        public virtual bool OnMenuItemActionExpand(IMenuItem item) => false;

        public virtual bool OnQueryTextChange(string newText) => false;

        public virtual bool OnQueryTextSubmit(string query) => false;

        protected virtual bool BoldFontOnMenu => true;

        protected abstract int GetLayoutId();

        protected abstract void OnActivityCreate();

        public abstract void Bind(ModelBinder binder);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // During a restore the method returns here, and none of the setup below runs.
            if (ActivityInRestoreProcess)
                return;

            // Fills the Inject-marked members; this must come before any line below that uses the
            // injected services.
            ElbaApplication.Container.BuildUp(this, new List<string>());
            LayoutInflater.Inflate(GetLayoutId(), MainContent);

            InitFloatButtons();
            // This activity claims the shared ViewContext prepared for the next screen, as both
            // its page and its native controller, before its model is read.
            ActivityKeeper.Instance.Activity = this;
            NextScreenViewAndContextKeeper.Instance.ViewContext.Page = this;
            NextScreenViewAndContextKeeper.Instance.ViewContext.NativeController = this;

            SetSupportActionBar(Toolbar);
            Toolbar.Context.SetTheme(BoldFontOnMenu ? Resource.Style.ToolbarBoldTheme : Resource.Style.ToolbarRegularTheme);
            
            viewContext = NextScreenViewAndContextKeeper.Instance.ViewContext;

            // Handlers are attached before ViewConstructed fires near the end of this method, so
            // Bind and the first Scatter run at that point.
            PrepareEvents(viewContext);
            KeyboardHack();
            OnActivityCreate();

            FindViewById(Resource.Id.bottomToolbarDivider).Visibility = ShowTopToolbarDivider.ToVisible();

            // A null title shows as empty. Model is assigned before ViewConstructed fires so that
            // Bind can read it.
            Title = viewContext.Model.Title ?? "";
            Model = (TModel) viewContext.Model;

            ViewConstructed?.Invoke();

            InitDemoRegisterBlock(viewContext, Model);
        }

        /// <summary>
        /// The demo registration banner takes its visibility and HTML text from the model's
        /// DemoRegistrationBlockMode; a tap passes the banner text to the helper, which decides
        /// whether to open registration.
        /// </summary>
        private void InitDemoRegisterBlock(ViewContext context, TModel model)
        {
            appBarDemoRegisterBlock = FindViewById(Resource.Id.appBarDemoRegistrationBlock);
            appBarDemoRegisterSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.appBarDemoRegisterSpecialTextView);
            context.Binder.BindAction(appBarDemoRegisterSpecialTextView.OnClick(),
                () => demoRegistrationBlockHelper.GoToRegistrationIfNeed(appBarDemoRegisterSpecialTextView.Text));
            appBarDemoRegisterBlock
                .SetVisibility(demoRegistrationBlockHelper.GetBlockVisibility(model.DemoRegistrationBlockMode).ToVisible());
            appBarDemoRegisterSpecialTextView
                .SetHtmlWithLinks(demoRegistrationBlockHelper.GetBlockText(model.DemoRegistrationBlockMode));
        }

	    protected SpecialTextView appBarDemoRegisterSpecialTextView;

        private FloatingActionButtonOnVisibilityChangedListener floatingActionButtonOnVisibilityChangedListener;
        private void InitFloatButtons()
        {
            floatingActionButtonOnVisibilityChangedListener = new FloatingActionButtonOnVisibilityChangedListener(FloatActionButton);
        }

        public event Action ViewConstructed;
        public event Action OnViewWillAppear;
        public event Action OnViewDidAppear;
        public event Action OnViewWillDisappear;
        public event Action OnViewDidDisappear;
        public event Action<ScreenOrientation> OnViewDidRotate;
        public event Action<ScreenOrientation> OnViewWillRotate;

        private void PrepareEvents(ViewContext viewContext)
        {
            // Runs the subclass binding and then pushes model values into the views; SetModel
            // reuses this to rebind after a model swap.
            ViewConstructed += () =>
            {
                Bind(viewContext.Binder);
                viewContext.Binder.Scatter();
            };
            OnViewWillAppear += () =>
            {
                Trigger(ObserversKeeper.WillAppearObservers, o =>o.OnViewWillAppear(viewContext));
            };
            OnViewDidAppear += () =>
            {
                // Runs any callback the navigator stored in SetActualCallback when a screen went
                // back, before the observers are told.
                screenNavigator.CallActualCallback();
                Trigger(ObserversKeeper.DidAppearObservers, o=>o.OnViewDidAppear(viewContext));
                // The first appearance follows ViewConstructed, which has already scattered, so
                // only later appearances refresh the views from the model.
                if (!firstTimeResumed)
                {
                    firstTimeResumed = true;
                    return;
                }

                viewContext.Binder.Scatter();
            };
            OnViewWillDisappear += () =>
            {
                Trigger(ObserversKeeper.WillDisappearingObservers, o => o.OnViewWillDisappear(viewContext));
            };
            OnViewDidDisappear += () =>
            {
                Trigger(ObserversKeeper.DidDisappearingObservers, o => o.OnViewDidDisappear(viewContext));
            };
        }

        /// <summary>
        /// An exception from an observer goes to exceptionsHandler when it was injected, and the
        /// remaining observers in that list are then skipped.
        /// </summary>
        private void Trigger<T>(IEnumerable<T> observers, Action<T> action)
        {
            try
            {
                foreach (var observer in observers)
                    action(observer);
            }
            catch (Exception ex)
            {
                exceptionsHandler?.Handle(ex);
            }
        }

        /// <summary>
        /// AdjustResize shrinks the window for the soft keyboard instead of letting it cover the
        /// content.
        /// </summary>
        private void KeyboardHack() => Window.SetSoftInputMode(SoftInput.AdjustResize);

        /// <summary>
        /// Returns true for the hardware Menu key, so the event is consumed and the base does not
        /// handle it; OnKeyUp does the same.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e) => keyCode == Keycode.Menu || base.OnKeyDown(keyCode, e);

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e) => keyCode == Keycode.Menu || base.OnKeyUp(keyCode, e);

        protected override void OnStart()
        {
            base.OnStart();

            // ActivityRefs counts started screens, so zero means no screen was visible and the app
            // is coming to the foreground. A file picker sets FileSelecting, so returning from it
            // skips the pin-code prompt once; otherwise the prompt appears only if the model
            // allows pin coding.
            if (pinCodeService.ActivityRefs == 0)
            {
                ElbaApplication.Activate();
                if (pinCodeService.FileSelecting)
                {
                    pinCodeService.FileSelecting = false;
                }
                else if (Model.CanPinCoded)
                {
                    pinCodeService.ShowPinCodeWindowIfNeed();
                }
            }

            // Incremented after the check, so another screen started while this one is up does not
            // prompt again.
            pinCodeService.ActivityRefs++;
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Guarded because injection may not have happened, for example when OnCreate returned
            // early during a restore.
            if (pinCodeService != null)
                pinCodeService.ActivityRefs--;
        }

        protected override void OnPause()
        {
            base.OnPause();
            CurrentFocus?.ClearFocus();
            // Pause maps to will-disappear; did-disappear is raised only in OnDestroy, not on
            // stop.
            this.OnViewWillDisappear?.Invoke();
            // Lets the pin-code settings store record a timeout when the screen is left, if it
            // needs one.
            pinCodeSettingsStore.SetTimoutTimeIfNeed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.OnViewDidDisappear?.Invoke();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Reclaims the current-activity slot when this screen becomes visible again after
            // another one.
            ActivityKeeper.Instance.Activity = this;
            this.OnViewWillAppear?.Invoke();
            this.OnViewDidAppear?.Invoke();
            closeScreenAndShowAlertResultDataProvider.ShowAlertIfNeed();

            if (!isFirstOnResumeOccurs)
            {
                isFirstOnResumeOccurs = true;
                return;
            }

            // After the first resume, the views are scattered here as well as in the
            // OnViewDidAppear handler.
            viewContext?.Binder?.Scatter();
        }

        /// <summary>
        /// Replaces the model on an existing screen, and invoking ViewConstructed reruns Bind and
        /// Scatter with it. The cast throws InvalidCastException for a model that is not a TModel.
        /// </summary>
        public void SetModel(object model)
        {
            Model = (TModel) model;
            ViewConstructed?.Invoke();
        }

        public void CallOnViewDidAppear() => OnViewDidAppear?.Invoke();

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Converts the Android orientation to the shared enum for cross-platform subscribers.
            this.OnViewDidRotate?.Invoke(newConfig.Orientation.ToCrossplatform());
        }

        public Android.Support.V7.App.ActionBar GetToolbar() => this.SupportActionBar;

        public void ShowBackArrow(bool show) => SupportActionBar.SetDisplayHomeAsUpEnabled(show);

        public Window GetWindow() => Window;

        public Context GetContext() => this;

        public void ShowFAB() => floatingActionButtonOnVisibilityChangedListener?.Show();

        public void HideFAB() => floatingActionButtonOnVisibilityChangedListener?.Hide();

        public View GetTopScreenHeaderView() => TopScreenHeaderView;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar up arrow behaves like the hardware back key.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // After the base pops this screen, the navigator stores a callback that the next
            // screen's OnViewDidAppear runs through CallActualCallback.
            screenNavigator.SetActualCallback();
        }

        protected virtual bool ShowTopToolbarDivider { get; } = true;
        
        public ElbaViewModel GetModel() => Model;

        /// <summary>
        /// Coordinates show and hide requests with the button's animations. showFab holds the
        /// wanted state under a lock, and a request for the state already wanted returns early.
        /// Each accepted request posts a check 500 ms later that reapplies the wanted state, and
        /// OnShown and OnHidden reapply it too, so a request that arrives during an opposite
        /// animation still decides the final visibility.
        /// </summary>
        private class FloatingActionButtonOnVisibilityChangedListener : FloatingActionButton.OnVisibilityChangedListener
        {
            private readonly FloatingActionButton floatActionButton;
            private bool showFab;
            private readonly object changeFabVisibilityLock = new object();

            public FloatingActionButtonOnVisibilityChangedListener(FloatingActionButton floatActionButton)
            {
                this.floatActionButton = floatActionButton;
            }

            public void Show()
            {
                lock (changeFabVisibilityLock)
                {
                    if (showFab)
                    {
                        return;
                    }

                    // A Gone button is switched to Invisible before Show is called on it.
                    if (this.floatActionButton.Visibility == ViewStates.Gone)
                    {
                        this.floatActionButton.Visibility = ViewStates.Invisible;
                    }

                    showFab = true;
                }
                // Show and the delayed check run outside the lock. The check reads showFab again,
                // so a Hide that arrives within the 500 ms overrides this Show.
                this.floatActionButton?.Show(this);
                this.floatActionButton?.PostDelayed(updateFabVisibility, 500);
            }

            public void Hide()
            {
                lock (changeFabVisibilityLock)
                {
                    if (!showFab)
                    {
                        return;
                    }

                    showFab = false;
                }
                this.floatActionButton?.Hide(this);
                this.floatActionButton?.PostDelayed(updateFabVisibility, 500);
            }

            private void updateFabVisibility()
            {
                lock (changeFabVisibilityLock)
                {
                    if (floatActionButton != null)
                    {
                        floatActionButton.Visibility = showFab.ToVisible();
                        if (showFab)
                        {
                            floatActionButton.Show(this);
                        }
                        else
                        {
                            floatActionButton.Hide(this);
                        }
                    }
                }
            }

            public override void OnHidden(FloatingActionButton fab)
            {
                base.OnHidden(fab);
                lock (changeFabVisibilityLock)
                {
                    this.floatActionButton.Visibility = showFab.ToVisible();
                }
            }

            public override void OnShown(FloatingActionButton fab)
            {
                base.OnShown(fab);
                lock (changeFabVisibilityLock)
                {
                    this.floatActionButton.Visibility = showFab.ToVisible();
                }
            }
        }
    }
}
