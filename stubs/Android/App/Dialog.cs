// Stand-in for Android.App.Dialog (Mono.Android): a window over the current activity; kept in a list of showing dialogs a runner reads and presses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		static readonly List<Dialog> showing = new List<Dialog>();

		internal static void Reset()
		{
			lock (showing)
				showing.Clear();
		}

		readonly Context context;
		Window window;
		bool cancelable = true;
		bool canceledOnTouchOutside = true;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnDismissListener dismissListener;

		public Dialog(Context context) : this(context, 0)
		{
		}

		public Dialog(Context context, int themeResId)
		{
			this.context = themeResId == 0 ? context : new ContextThemeWrapper(context, themeResId);
		}

		/// <summary>The dialogs on screen, oldest first.</summary>
		internal static IReadOnlyList<Dialog> Showing
		{
			get
			{
				lock (showing)
					return showing.ToArray();
			}
		}

		public Context Context
		{
			get { return context; }
		}

		public Window Window
		{
			get { return window ?? (window = new Window(context)); }
		}

		public bool IsShowing { get; private set; }

		/// <summary>The title set on the dialog, if any.</summary>
		internal string TitleText { get; private set; }

		public event EventHandler ShowEvent;

		public virtual void SetTitle(int titleId)
		{
			TitleText = context.GetString(titleId);
		}

		public virtual void SetTitle(string title)
		{
			TitleText = title;
		}

		public virtual void SetContentView(View view)
		{
			Window.SetContentView(view);
		}

		public void SetCancelable(bool flag)
		{
			cancelable = flag;
		}

		public void SetCanceledOnTouchOutside(bool cancel)
		{
			if (cancel)
				cancelable = true;
			canceledOnTouchOutside = cancel;
		}

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
		{
			cancelListener = listener;
		}

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
		{
			dismissListener = listener;
		}

		public virtual void Show()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			lock (showing)
				showing.Add(this);
			new Handler(Looper.MainLooper).Post(() =>
			{
				if (IsShowing)
					ShowEvent?.Invoke(this, EventArgs.Empty);
			});
		}

		public void Hide()
		{
			IsShowing = false;
			lock (showing)
				showing.Remove(this);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			lock (showing)
				showing.Remove(this);
			// The dismiss listener runs at once inside Dismiss here, whereas Android sends it as a
			// message that runs later.
			if (dismissListener != null)
				dismissListener.OnDismiss(this);
		}

		public virtual void Cancel()
		{
			// The cancel listener runs at once and only while showing, whereas Android sends it as
			// a message that runs later.
			if (IsShowing && cancelListener != null)
				cancelListener.OnCancel(this);
			Dismiss();
		}

		public virtual void OnBackPressed()
		{
			if (cancelable)
				Cancel();
		}

		/// <summary>A touch outside the dialog: it is cancelled when it allows that.</summary>
		internal void TouchOutside()
		{
			if (cancelable && canceledOnTouchOutside)
				Cancel();
		}
	}
}
