/*
 * Adds floating action buttons, a dimming background for their menu, and status-bar colour changes
 * on top of the base layout. Subclasses turn each button on through the IsShow properties, handle
 * taps by overriding the ClickOn methods, and set the bottom margins in dp through the offset
 * properties. When the system recreates the activity from saved state, OnCreate restarts the app
 * from StartSplashActivity and sets up nothing. Showing and hiding the fade background pair the
 * dim and normal status-bar colours with short alpha animations.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public abstract class WithFabActivity : LayoutBaseElbaActivity
	{
		protected internal View appBarDemoRegisterBlock;
		public FloatingActionButton FloatActionButton { get; private set; }
		public FloatingActionButton FloatActionButton2 { get; private set; }
		public FloatingActionButton StaticFab { get; private set; }
		public View FloatButtonsFadeBackgroundView { get; private set; }
		protected virtual bool IsShowFAB => false;
		protected virtual bool IsShowFAB2 => false;
		protected virtual bool IsShowStaticFab => false;
		/// <summary>
		/// OnSaveInstanceState writes true under this key, which marks a bundle as one from a saved
		/// instance.
		/// </summary>
		private const string onSaveInstanceStateKey = "onSaveInstanceState";
		/// <summary>
		/// Duration in milliseconds for both fade animations.
		/// </summary>
		private const long animationSpeed = 200;
		protected Color statusBarColorNormal;
		private Color statusBarColorDim;
		/// <summary>
		/// Built once in the constructor and reused on every show or hide.
		/// </summary>
		private readonly AlphaAnimation fabFadeInAnimation;
		private readonly AlphaAnimation fabFadeOutAnimation;

		protected WithFabActivity()
		{
			fabFadeInAnimation = new AlphaAnimation(0, 1) { Duration = animationSpeed };
			fabFadeOutAnimation = new AlphaAnimation(1, 0) { Duration = animationSpeed };
		}

		/// <summary>
		/// True only when OnCreate found the saved-state flag. OnCreate has then returned early,
		/// and none of the buttons or colours have been set.
		/// </summary>
		protected bool ActivityInRestoreProcess { get; private set; }

		protected virtual bool IsHeaderScrolling => false;

		/// <summary>
		/// In dp. SetBottomOffset turns it into pixels, for example 16 dp at density 2.0 gives a 32
		/// px margin.
		/// </summary>
		protected virtual int FabBottomOffset => 16;

		protected virtual int SheetBottomOffset => 0;

		public void ShowFabBackground()
		{
			// The status bar is dimmed together with the overlay, so both look covered.
			Window.SetStatusBarColorCrossplatform(statusBarColorDim);
			FloatButtonsFadeBackgroundView.Visibility = ViewStates.Visible;
			FloatButtonsFadeBackgroundView.StartAnimation(fabFadeInAnimation);
		}

		public void HideFabBackground(bool animate = true)
		{
			Window.SetStatusBarColorCrossplatform(statusBarColorNormal);
			FloatButtonsFadeBackgroundView.Visibility = ViewStates.Gone;
			// Pass false to hide at once with no fade.
			if (animate)
				FloatButtonsFadeBackgroundView.StartAnimation(fabFadeOutAnimation);
		}


        public virtual void ClickOnFABBackground()
        {
            HideFloatMenu();
        }

        protected void HideFloatMenu()
        {
            // The status-bar colour is reset even when the overlay is already gone.
            Window.SetStatusBarColorCrossplatform(statusBarColorNormal);
            if (FloatButtonsFadeBackgroundView.Visibility == ViewStates.Gone)
                return;
            HideFabBackground();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Any state saved by this activity carries the flag that OnCreate checks.
            outState.PutBoolean(onSaveInstanceStateKey, true);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            savedInstanceState.PutBoolean(onSaveInstanceStateKey, false);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // A null bundle means a fresh launch, and setup goes ahead normally.
            if (bundle != null)
            {
                ActivityInRestoreProcess = bundle.GetBoolean(onSaveInstanceStateKey, false);
                if (ActivityInRestoreProcess)
                {
                    var intent = new Intent(this, typeof(StartSplashActivity));
                    // NewTask together with ClearTask removes the existing task, so the splash
                    // screen starts a clean one and this activity is closed.
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.NoAnimation);
                    StartActivity(intent);
                    Finish();
                    // Returning here skips all view lookups below, so the view properties remain
                    // null.
                    return;
                }
            }
            // Locks every subclass screen to portrait.
            RequestedOrientation = ScreenOrientation.Portrait;
            SetToolbarScrollable();

            // Both colours must be read before any show or hide call, which set the status bar
            // from them.
            statusBarColorDim = this.GetColorObjectCrossplatform(Resource.Color.statusBarColorDim);
            statusBarColorNormal = this.GetColorObjectCrossplatform(Resource.Color.statusBarColorNormal);

            FloatButtonsFadeBackgroundView = FindViewById(Resource.Id.FloatButtonsFadeBackgroundView);
            FloatButtonsFadeBackgroundView.Click += (sender, args) => ClickOnFABBackground();

            FloatActionButton = FindViewById<FloatingActionButton>(Resource.Id.FloatActionButton);
            // Each button is shown or hidden once here from its IsShow property.
            FloatActionButton.Visibility = IsShowFAB.ToVisible();
            FloatActionButton.Click += (_, __) => ClickOnFAB();

            FloatActionButton2 = FindViewById<FloatingActionButton>(Resource.Id.FloatActionButton2);
            FloatActionButton2.Visibility = IsShowFAB2.ToVisible();
            FloatActionButton2.Click += (_, __) => ClickOnFAB2();

            StaticFab = FindViewById<FloatingActionButton>(Resource.Id.StaticFab);
            StaticFab.Visibility = IsShowStaticFab.ToVisible();
            StaticFab.Click += (_, __) => ClickOnStaticFAB();

            // Runs after the buttons are found, because SetBottomOffset reads their layout
            // parameters.
            ApplyFabOffset();
            ApplySheetOffset();
        }

        private void ApplySheetOffset()
        {
            SetBottomOffset(SheetsLayout, SheetBottomOffset);
        }

        protected virtual void ClickOnFAB2() { }

        protected virtual void ClickOnFAB() { }

        protected virtual void ClickOnStaticFAB()
        {
            // By default, tapping the static button just hides it.
            StaticFab.Visibility = ViewStates.Gone;
        }

        private void ApplyFabOffset()
        {
            SetBottomOffset(FloatActionButton, FabBottomOffset);
            SetBottomOffset(FloatActionButton2, FabBottomOffset);
            SetBottomOffset(StaticFab, FabBottomOffset);
            SetBottomOffset(SheetsLayout, SheetBottomOffset);
        }

        private void SetBottomOffset(View view, int offset)
        {
            // Views whose layout parameters have no margins are left unchanged.
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams fabLayoutParams)
            {
                var offsetInPixel = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, offset, Resources.DisplayMetrics);
                fabLayoutParams.BottomMargin = offsetInPixel;
                // Assigning the parameters back makes the view use the new margin.
                view.LayoutParameters = fabLayoutParams;
            }
        }

        private void SetToolbarScrollable()
        {
            // Applies only when the subclass opts in and the header sits directly in an
            // AppBarLayout.
            if (IsHeaderScrolling && TopScreenHeaderView.LayoutParameters is AppBarLayout.LayoutParams toolBarLp)
            {
                // Scroll moves the header off screen with the content, and EnterAlways brings it
                // back on any upward scroll.
                toolBarLp.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagScroll | AppBarLayout.LayoutParams.ScrollFlagEnterAlways;
                TopScreenHeaderView.LayoutParameters = toolBarLp;
            }
        }
    }
}
