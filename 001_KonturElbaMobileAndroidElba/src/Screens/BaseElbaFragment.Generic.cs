/*
 * Generic base for fragments backed by a view model of type TModel: it inflates a shared frame,
 * places the subclass layout inside it, and turns Android lifecycle callbacks into page events.
 * The constructor that takes a view context supplies the model and the activity, and OnCreate
 * fills injected fields from the application container. On the first view creation PrepareEvents
 * attaches handlers: ViewConstructed binds and scatters, OnResume raises will-appear then
 * did-appear, OnPause raises will-disappear and OnDestroy raises did-disappear. Each handler
 * notifies the matching observer list with the view context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer;
using SimpleContainer.Infection;
using Exception = System.Exception;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public abstract class BaseElbaFragment<TModel> : BaseElbaFragment, IPage<TModel> where TModel : ElbaViewModel
    {
        public event Action ViewConstructed;
        public event Action OnViewWillAppear;
        public event Action OnViewDidAppear;
        public event Action OnViewWillDisappear;
        public event Action OnViewDidDisappear;
        public event Action<ScreenOrientation> OnViewDidRotate;
        public event Action<ScreenOrientation> OnViewWillRotate;

        private string title;

        protected string Title
        {
            get => title;
            set
            {
                // Subscribers to OnTitleChanged get the new value on every assignment, even when
                // it equals the old one.
                title = value;
                OnTitleChanged?.Invoke(title);
            }
        }

        protected RelativeLayout topScreenHeaderView;
        protected TextView dashboardOrganizationNameTextView;
        protected AppCompatTextView dashboardTitleTextView;

        protected ExceptionsHandler exceptionsHandler { get; set; }

        /// <summary>
        /// Stays false until the first did-appear; every later did-appear forces a scatter.
        /// </summary>
        private bool firstTimeResumed;
        private bool eventsPrepared;
        [Inject] protected IScreenNavigator screenNavigator;
        [Inject] private readonly FileSharingPermissionChecker fileSharingPermissionChecker;
        [Inject] private readonly CloseScreenAndShowAlertResultDataProvider closeScreenAndShowAlertResultDataProvider;
        [Inject] private readonly FilesAttachService filesAttachService;

        public virtual bool ShowNavigationBar => true;

        protected TModel Model { get; private set; }

        protected WithFabActivity WithFabActivity => Activity as WithFabActivity;
        protected LayoutBaseElbaActivity LayoutBaseElbaActivity => Activity as LayoutBaseElbaActivity;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Hands the request code and grant results to the permission checker, after the base
            // class has handled them.
            fileSharingPermissionChecker.SetResult(requestCode, grantResults);
        }

        public override async void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes the request code and returned intent to the attach service. The method is
            // async void, so Android does not wait for this await.
            await filesAttachService.SetResult(requestCode, data);
        }

        public override bool OnBackPressed()
        {
            return false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var fragmentView = inflater.Inflate(Resource.Layout.fragment_elba_base, container, false);
            mainContent = fragmentView.FindViewById<FrameLayout>(Resource.Id.mainContentLayout);

            // With the parameterless constructor supportActivity is null, so only the bare frame
            // is returned. The subclass layout is not inflated, OnFragmentCreate is not called, no
            // handlers are wired and ViewConstructed is not raised.
            if (supportActivity == null)
                return fragmentView;

            // Because a root is given, the subclass layout is attached directly into mainContent.
            inflater.Inflate(GetLayoutId(), mainContent);

            dashboardOrganizationNameTextView =
                supportActivity.SupportActionBar.CustomView.FindViewById<TextView>(Resource.Id.elba_action_bar_screen_organization_subtitle);

            dashboardTitleTextView =
                supportActivity.SupportActionBar.CustomView.FindViewById<AppCompatTextView>(Resource.Id.elba_action_bar_screen_title);

            // Runs after both layouts and the action bar views exist, and before ViewConstructed
            // fires. The Bind call triggered by that event can therefore use views set up by the
            // subclass.
            OnFragmentCreate(fragmentView);

            // Wires the handlers once per fragment instance, so a recreated view reuses the same
            // set of handlers.
            if (!eventsPrepared)
            {
                eventsPrepared = true;
                PrepareEvents(viewContext);
            }

            // Each raise runs Bind again, and Bind subscribes one more AfterScatter relay to the
            // binder.
            ViewConstructed?.Invoke();

            HasOptionsMenu = true;

            return fragmentView;
        }

        protected bool IsSelected { get; set; }

        protected AppCompatActivity supportActivity { get; set; }

        FrameLayout mainContent;

        protected readonly ViewContext viewContext;

        public BaseElbaFragment()
        {
            // Reads the container without using the value. On this path viewContext,
            // supportActivity and Model stay null.
            var _ = ElbaApplication.Container;
        }

        public BaseElbaFragment(ViewContext viewContext, AppCompatActivity supportActivity)
        {
            this.viewContext = viewContext;
            this.supportActivity = supportActivity;

            // Throws if viewContext is null or if its model is not a TModel.
            Model = (TModel)viewContext.Model;
        }

        public override void OnDeselected()
        {
            IsSelected = false;
            // Clearing the flag lets the next OnSelected or ViewConstructed scatter again.
            currentScatterOccurs = false;
        }

        public override async Task OnSelected()
        {
            IsSelected = true;
            await Task.CompletedTask;

            if (Activity != null)
            {
                // ReSharper disable once SuspiciousTypeConversion.Global
                Activity.Title = viewContext?.Model.Title.EmptyIfNull();

                if (supportActivity?.SupportActionBar != null)
                {
                    if (ShowNavigationBar)
                    {
                        supportActivity.SupportActionBar.Show();
                    }
                    else
                    {
                        supportActivity.SupportActionBar.Hide();
                    }

                    // Turns on the built-in title and turns off the custom view, so the title set
                    // above is the one shown.
                    supportActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
                    supportActivity.SupportActionBar.SetDisplayShowCustomEnabled(false);
                }

                // IsSelected was set to true at the top of this method, so the visibility here
                // depends only on ShowFAB.
                WithFabActivity.FloatActionButton.Visibility = (IsSelected && ShowFAB).ToVisible();
                ScatterIfNeed();
            }
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (ElbaApplication.Container != null)
            {
                // Fills the [Inject] fields of this instance. If the container is null they stay
                // null, and so does exceptionsHandler.
                ElbaApplication.Container.BuildUp(this, new List<string>());
                exceptionsHandler = ElbaApplication.Container.Get<ExceptionsHandler>();
            }

            // The fragment instance is kept across configuration changes. This preserves
            // eventsPrepared, the wired handlers and the injected fields.
            RetainInstance = true;
        }

        /// <summary>
        /// Every handler captures the viewContext passed in here.
        /// </summary>
        void PrepareEvents(ViewContext viewContext)
        {
            ViewConstructed += () =>
            {
                Bind(viewContext.Binder);

                ScatterIfNeed();
            };

            OnViewWillAppear += () =>
            {
                Trigger(ObserversKeeper.WillAppearObservers, h => h.OnViewWillAppear(viewContext));
            };

            OnViewDidAppear += () =>
            {
                Trigger(ObserversKeeper.DidAppearObservers, h => h.OnViewDidAppear(viewContext));

                // On the first did-appear ViewConstructed has just scattered, so it is skipped.
                // For example, the first OnResume does not scatter; a pause followed by a resume
                // scatters.
                if (!firstTimeResumed)
                {
                    firstTimeResumed = true;
                }
                else
                {
                    viewContext.Binder.Scatter();
                }
            };

            OnViewWillDisappear += () =>
            {
                Trigger(ObserversKeeper.WillDisappearingObservers, h => h.OnViewWillDisappear(viewContext));
            };

            OnViewDidDisappear += () =>
            {
                Trigger(ObserversKeeper.DidDisappearingObservers, h => h.OnViewDidDisappear(viewContext));
            };
        }

        /// <summary>
        /// The whole loop sits in one try block. If one observer throws, the remaining observers
        /// are not called, and the exception goes to exceptionsHandler.
        /// </summary>
        void Trigger<T>(IEnumerable<T> observers, Action<T> action)
        {
            try
            {
                foreach (var handler in observers)
                {
                    action(handler);
                }
            }
            catch (Exception e)
            {
                exceptionsHandler.Handle(e);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Will-disappear is raised on pause, while did-disappear waits for OnDestroy.
            OnViewWillDisappear?.Invoke();

            // Clearing the flag makes the next selection or view construction scatter again.
            currentScatterOccurs = false;
        }

        protected abstract int GetLayoutId();

        protected abstract void OnFragmentCreate(View view);

        public override void OnDestroy()
        {
            base.OnDestroy();

            OnViewDidDisappear?.Invoke();
        }

        /// <summary>
        /// Scatters at most once until the flag is cleared by deselection or pause. When there is
        /// no viewContext or binder, the flag is still set without a scatter.
        /// </summary>
        void ScatterIfNeed()
        {
            if (!currentScatterOccurs)
            {
                viewContext?.Binder?.Scatter();

                currentScatterOccurs = true;
            }
        }

        bool currentScatterOccurs;

        public override void OnResume()
        {
            base.OnResume();

            // The two events are raised in this order, so will-appear observers run before
            // did-appear observers and before the forced rescatter.
            OnViewWillAppear?.Invoke();
            OnViewDidAppear?.Invoke();
            
            // Runs after both appear events.
            closeScreenAndShowAlertResultDataProvider.ShowAlertIfNeed();
        }

        public void SetModel(object model)
        {
            // Only the typed Model is replaced. Raising ViewConstructed rebinds, but it scatters
            // only if the scatter flag is clear.
            Model = (TModel)model;
            ViewConstructed?.Invoke();
        }

        /// <summary>
        /// Subclasses override this to bind their views. The base version forwards the binder's
        /// AfterScatter to this page's AfterScatter event.
        /// </summary>
        public virtual void Bind(ModelBinder binder)
        {
            binder.AfterScatter += () =>
            {
                AfterScatter?.Invoke();
            };
        }

        /// <summary>
        /// Lets callers raise did-appear from outside the lifecycle. After the first appearance
        /// this also rescatters the binder.
        /// </summary>
        public void CallOnViewDidAppear()
        {
            OnViewDidAppear?.Invoke();
        }

        public Window GetWindow()
        {
            return Activity.Window;
        }

        public Context GetContext()
        {
            return Activity;
        }

        public View GetTopScreenHeaderView()
        {
            return topScreenHeaderView;
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Converts the Android orientation to the cross-platform value before notifying
            // listeners.
            OnViewDidRotate?.Invoke(OrientationHelpers.ToCrossplatform(newConfig.Orientation));
        }

        /// <summary>
        /// Forwards to the host activity as a WithFabActivity; the same holds for the two FAB
        /// methods below.
        /// </summary>
        protected void ShowFabBackground()
        {
            WithFabActivity.ShowFabBackground();
        }

        protected void HideFabBackground(bool animate = true)
        {
            WithFabActivity.HideFabBackground(animate);
        }

        public override void ClickOnFABBackground()
        {
            WithFabActivity.ClickOnFABBackground();
        }

        /// <summary>
        /// Exposes the typed model through the non-generic base type.
        /// </summary>
        public override ElbaViewModel GetModel()
        {
            return Model;
        }
    }
}
