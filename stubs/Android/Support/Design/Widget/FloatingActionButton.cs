// Stand-in for Android.Support.Design.Widget.FloatingActionButton (Xamarin.Android.Support.Design): an image button that shows and hides itself and tells a listener afterwards.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			// The button's round shape, which tinting acts on.
			if (Background == null)
				SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
		}

		// The listener hears of it on the UI thread's next turn, when the show animation would be over.
		public void Show(OnVisibilityChangedListener listener)
		{
			Visibility = ViewStates.Visible;
			if (listener != null)
				new Handler(Looper.MainLooper).Post(() => listener.OnShown(this));
		}

		public void Hide(OnVisibilityChangedListener listener)
		{
			Visibility = ViewStates.Gone;
			if (listener != null)
				new Handler(Looper.MainLooper).Post(() => listener.OnHidden(this));
		}

		public abstract class OnVisibilityChangedListener : Java.Lang.Object
		{
			protected OnVisibilityChangedListener()
			{
			}

			public virtual void OnHidden(FloatingActionButton fab)
			{
			}

			public virtual void OnShown(FloatingActionButton fab)
			{
			}
		}
	}
}
