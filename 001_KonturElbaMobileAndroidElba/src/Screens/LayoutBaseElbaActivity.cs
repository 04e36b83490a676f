using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	/// <summary>
	/// Base screen layout shared by activities; every view lookup depends on the content view set
	/// in OnCreate.
	/// </summary>
	public abstract class LayoutBaseElbaActivity : AppCompatActivity
	{
		public FrameLayout MainContent { get; private set; }
		public AppBarLayout AppBarLayout { get; private set; }
		public RelativeLayout TopScreenHeaderView { get; private set; }
		public LinearLayout AppBarLayoutBox { get; private set; }
		/// <summary>
		/// Settable so a subclass can swap in its own toolbar instance.
		/// </summary>
		public Toolbar Toolbar { get; set; }
		public LinearLayout AppBarLayoutBottomContainer { get; private set; }
		public CoordinatorLayout CoordinatorLayout { get; private set; }
		public LinearLayout CoordinatorLayoutWrapper { get; private set; }
		public FrameLayout RootView { get; private set; }
		public RelativeLayout SheetsLayout { get; private set; }



        /// <summary>
        /// Subclasses must call this before touching any of the view properties, which stay null
        /// until it runs.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(2131427365);

			MainContent = FindViewById<FrameLayout>(2131231300);
			AppBarLayout = FindViewById<AppBarLayout>(2131230798);
			TopScreenHeaderView = FindViewById<RelativeLayout>(2131231790);
			AppBarLayoutBox = FindViewById<LinearLayout>(2131230800);
			Toolbar = FindViewById<Toolbar>(2131231783);
			AppBarLayoutBottomContainer = FindViewById<LinearLayout>(2131230799);
			CoordinatorLayout = FindViewById<CoordinatorLayout>(2131230970);
			CoordinatorLayoutWrapper = FindViewById<LinearLayout>(2131230971);
			RootView = FindViewById<FrameLayout>(2131231558);
			SheetsLayout = FindViewById<RelativeLayout>(2131231614);
		}
    }
}
