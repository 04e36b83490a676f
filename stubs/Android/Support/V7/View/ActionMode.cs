// Stand-in for Android.Support.V7.View.ActionMode and StandaloneActionMode (Xamarin.Android.Support.v7.AppCompat): a contextual action bar with its own menu; the one open is kept so that the back button finishes it.
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Support.V7.View
{
	public abstract class ActionMode : Java.Lang.Object
	{
		protected ActionMode()
		{
		}

		public abstract ICharSequence TitleFormatted { get; set; }

		public string Title
		{
			get { return TitleFormatted == null ? null : TitleFormatted.ToString(); }
			set { TitleFormatted = value == null ? null : new Java.Lang.String(value); }
		}

		public abstract MenuInflater MenuInflater { get; }

		public abstract IMenu Menu { get; }

		public abstract void Finish();

		public interface ICallback : IJavaObject
		{
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);

			bool OnCreateActionMode(ActionMode mode, IMenu menu);

			void OnDestroyActionMode(ActionMode mode);

			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
		}
	}

	public class StandaloneActionMode : ActionMode
	{
		readonly Context context;
		readonly ICallback callback;
		readonly MenuBuilder menu;
		bool finished;

		public StandaloneActionMode(Context context, ICallback callback)
		{
			this.context = context;
			this.callback = callback;
			menu = new MenuBuilder(context);
			menu.ItemSelected = item => callback.OnActionItemClicked(this, item);
		}

		// The action mode open now, if any.
		public static StandaloneActionMode Current { get; private set; }

		internal static void Reset()
		{
			Current = null;
		}

		// Opens an action mode: null when the callback declines to create it.
		public static ActionMode Start(Context context, ICallback callback)
		{
			Current?.Finish();
			var mode = new StandaloneActionMode(context, callback);
			if (!callback.OnCreateActionMode(mode, mode.menu))
				return null;
			callback.OnPrepareActionMode(mode, mode.menu);
			Current = mode;
			return mode;
		}

		public override ICharSequence TitleFormatted { get; set; }

		public override MenuInflater MenuInflater
		{
			get { return new MenuInflater(context); }
		}

		public override IMenu Menu
		{
			get { return menu; }
		}

		public override void Finish()
		{
			if (finished)
				return;
			finished = true;
			if (Current == this)
				Current = null;
			callback.OnDestroyActionMode(this);
		}
	}
}
