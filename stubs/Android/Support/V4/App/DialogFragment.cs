// Stand-in for Android.Support.V4.App.DialogFragment (Xamarin.Android.Support.Fragment): a fragment shown in its own dialog.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		public const int StyleNoTitle = 1;

		int theme;
		bool dismissed;

		public DialogFragment()
		{
		}

		public Dialog Dialog { get; private set; }

		public bool Cancelable { get; set; } = true;

		public bool ShowsDialog { get; set; } = true;

		public int Theme
		{
			get { return theme; }
		}

		public void SetStyle(int style, int theme)
		{
			// The style argument is ignored, so StyleNoTitle has no effect here; the real fragment
			// keeps the style and uses it to set up the dialog's window.
			this.theme = theme;
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity, Theme);
		}

		public virtual void Show(FragmentManager manager, string tag)
		{
			dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public virtual void Dismiss()
		{
			if (dismissed)
				return;
			dismissed = true;
			if (Dialog != null)
				Dialog.Dismiss();
			if (FragmentManager != null && IsAdded)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			Dismiss();
		}

		/// <summary>The dialog is created before the view; the view (if any) becomes the dialog's content.</summary>
		internal override Android.Views.View PerformCreateView(ViewGroup container)
		{
			if (!ShowsDialog)
				return base.PerformCreateView(container);
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(Cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			var view = OnCreateView(LayoutInflater.From(Dialog.Context), null, null);
			if (view != null)
				Dialog.SetContentView(view);
			return view;
		}

		internal override void PerformStart()
		{
			base.PerformStart();
			if (Dialog != null && !dismissed)
				Dialog.Show();
		}

		internal override void PerformStop()
		{
			if (Dialog != null)
				Dialog.Hide();
			base.PerformStop();
		}

		internal override void PerformDestroyView()
		{
			base.PerformDestroyView();
			if (Dialog != null)
			{
				var dialog = Dialog;
				dismissed = true;
				dialog.SetOnDismissListener(null);
				dialog.Dismiss();
				Dialog = null;
			}
		}
	}
}
