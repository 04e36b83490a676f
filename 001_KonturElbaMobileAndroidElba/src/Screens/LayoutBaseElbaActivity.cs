/*
 * Base activity that sets the shared base layout and exposes its named containers as properties.
 * Subclasses should call base.OnCreate before touching any of them, since they are null until the
 * layout is set.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public abstract class LayoutBaseElbaActivity : AppCompatActivity
	{
		public FrameLayout MainContent { get; private set; }
		public AppBarLayout AppBarLayout { get; private set; }
		public RelativeLayout TopScreenHeaderView { get; private set; }
		public LinearLayout AppBarLayoutBox { get; private set; }
		/// <summary>
		/// The only property with a public setter, so other code can replace the toolbar reference.
		/// </summary>
		public Toolbar Toolbar { get; set; }
		public LinearLayout AppBarLayoutBottomContainer { get; private set; }
		public CoordinatorLayout CoordinatorLayout { get; private set; }
		public LinearLayout CoordinatorLayoutWrapper { get; private set; }
		public FrameLayout RootView { get; private set; }
		public RelativeLayout SheetsLayout { get; private set; }



        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Must run before the lookups below, which search this layout.
			SetContentView(Resource.Layout.base_elba_activity);

			MainContent = FindViewById<FrameLayout>(Resource.Id.MainContent);
			AppBarLayout = FindViewById<AppBarLayout>(Resource.Id.AppBarLayout);
			TopScreenHeaderView = FindViewById<RelativeLayout>(Resource.Id.TopScreenHeaderView);
			AppBarLayoutBox = FindViewById<LinearLayout>(Resource.Id.AppBarLayoutBox);
			Toolbar = FindViewById<Toolbar>(Resource.Id.Toolbar);
			AppBarLayoutBottomContainer = FindViewById<LinearLayout>(Resource.Id.AppBarLayoutBottomContainer);
			CoordinatorLayout = FindViewById<CoordinatorLayout>(Resource.Id.CoordinatorLayout);
			CoordinatorLayoutWrapper = FindViewById<LinearLayout>(Resource.Id.CoordinatorLayoutWrapper);
			RootView = FindViewById<FrameLayout>(Resource.Id.RootView);
			SheetsLayout = FindViewById<RelativeLayout>(Resource.Id.SheetsLayout);
		}
    }
}
