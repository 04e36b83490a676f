// Stand-in for Android.Support.V7.App.AppCompatActivity (Xamarin.Android.Support.v7.AppCompat): an activity with a support action bar (a Toolbar) and action modes.
using Android.App;
using Android.OS;
using Android.Support.V4.App;

namespace Android.Support.V7.App
{
	public partial class AppCompatActivity : FragmentActivity
	{
		ActionBar actionBar;

		public AppCompatActivity()
		{
		}

		/// <summary>The support action bar: the Toolbar given to SetSupportActionBar, else a bar of the window itself.</summary>
		public ActionBar SupportActionBar
		{
			get { return actionBar ?? (actionBar = new ActionBar(this, null)); }
		}

		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
		{
			actionBar = new ActionBar(this, toolbar);
		}

		protected override void OnTitleChanged(Java.Lang.ICharSequence title, Android.Graphics.Color color)
		{
			base.OnTitleChanged(title, color);
			if (actionBar != null)
				actionBar.TitleChanged(title == null ? null : title.ToString());
		}

		internal override void PerformCreate(Bundle savedInstanceState)
		{
			base.PerformCreate(savedInstanceState);
			if (actionBar != null)
				actionBar.TitleChanged(Title);
		}

		/// <summary>Starts an action mode: the callback builds its menu now; Finish ends it.</summary>
		public Android.Support.V7.View.ActionMode StartSupportActionMode(Android.Support.V7.View.ActionMode.ICallback callback)
		{
			return Android.Support.V7.View.StandaloneActionMode.Start(this, callback);
		}

		public virtual bool OnSupportNavigateUp()
		{
			return false;
		}
	}
}
