// Stand-in for Android.App.AlertDialog and AlertDialog.Builder (Mono.Android): a dialog of title, message or custom view, a list and up to three buttons, all plain views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class AlertDialog : Dialog
	{
		string message;
		View customTitle;
		View customView;
		string[] items;
		IListAdapter adapter;
		int checkedItem = -1;
		bool singleChoice;
		Action<int> itemClick;
		readonly Dictionary<int, string> buttonTexts = new Dictionary<int, string>();
		readonly Dictionary<int, Action<int>> buttonClicks = new Dictionary<int, Action<int>>();
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
		bool built;

		protected AlertDialog(Context context) : base(context)
		{
		}

		protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
		{
		}

		/// <summary>The button of a DialogButtonType value (Positive -1, Negative -2, Neutral -3), once the dialog is shown; null when it has none.</summary>
		public Button GetButton(int whichButton)
		{
			Button button;
			return buttons.TryGetValue(whichButton, out button) ? button : null;
		}

		public void SetMessage(string message)
		{
			this.message = message;
		}

		public void SetView(View view)
		{
			customView = view;
		}

		/// <summary>Sets a button (a DialogButtonType value) and what pressing it does before the dialog closes.</summary>
		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttonTexts[whichButton] = text;
			buttonClicks[whichButton] = w => handler?.Invoke(this, new DialogClickEventArgs(w));
		}

		public void SetCustomTitle(View view)
		{
			customTitle = view;
		}

		public override void Show()
		{
			Build();
			base.Show();
		}

		/// <summary>Builds the dialog's views: title, message or custom view, the list, then the buttons (ids Android.Resource.Id.Button1..3 are not used; each Button carries its DialogButtonType in Tag).</summary>
		void Build()
		{
			// Views are built only at the first Show, so a message, view or button set afterwards
			// does not reach the shown dialog, while Android's AlertDialog updates its views.
			if (built)
				return;
			built = true;
			var context = Context;
			var root = new LinearLayout(context);
			root.Orientation = Orientation.Vertical;
			if (customTitle != null)
				root.AddView(customTitle);
			else if (!string.IsNullOrEmpty(TitleText))
			{
				var title = new TextView(context);
				title.Text = TitleText;
				root.AddView(title);
			}
			if (!string.IsNullOrEmpty(message))
			{
				var text = new TextView(context);
				text.Text = message;
				root.AddView(text);
			}
			if (customView != null)
			{
				// A custom view that still has a parent is detached from it first; Android throws
				// IllegalStateException when such a view is added.
				var parent = customView.Parent as ViewGroup;
				if (parent != null)
					parent.RemoveView(customView);
				root.AddView(customView);
			}
			// The list is added even when a message is set; Android shows only the message in that
			// case.
			if (items != null || adapter != null)
			{
				var list = new LinearLayout(context);
				list.Orientation = Orientation.Vertical;
				int count = items != null ? items.Length : adapter.Count;
				for (int i = 0; i < count; i++)
				{
					View row;
					if (items != null)
					{
						var text = singleChoice ? new RadioButton(context) : new TextView(context);
						text.Text = items[i];
						if (singleChoice)
							((RadioButton)text).Checked = i == checkedItem;
						row = text;
					}
					else
						row = adapter.GetView(i, null, list);
					int position = i;
					row.Click += (sender, e) => ItemClicked(position);
					list.AddView(row);
				}
				root.AddView(list);
			}
			foreach (var which in new[] { (int)DialogButtonType.Positive, (int)DialogButtonType.Negative, (int)DialogButtonType.Neutral })
			{
				string text;
				if (!buttonTexts.TryGetValue(which, out text))
					continue;
				var button = new Button(context);
				button.Text = text;
				button.Tag = new Java.Lang.Integer(which);
				int code = which;
				button.Click += (sender, e) => ButtonClicked(code);
				buttons[which] = button;
				root.AddView(button);
			}
			Window.SetContentView(root);
		}

		void ItemClicked(int position)
		{
			if (singleChoice)
				checkedItem = position;
			itemClick?.Invoke(position);
			if (!singleChoice)
				Dismiss();
		}

		void ButtonClicked(int which)
		{
			Action<int> click;
			if (buttonClicks.TryGetValue(which, out click))
				click(which);
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly int themeResId;
			readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();

			public Builder(Context context) : this(context, 0)
			{
			}

			public Builder(Context context, int themeResId)
			{
				this.context = context;
				this.themeResId = themeResId;
			}

			Builder Step(Action<AlertDialog> step)
			{
				steps.Add(step);
				return this;
			}

			public Builder SetTitle(string title)
			{
				return Step(d => d.SetTitle(title));
			}

			public Builder SetMessage(string message)
			{
				return Step(d => d.SetMessage(message));
			}

			public Builder SetView(View view)
			{
				return Step(d => d.SetView(view));
			}

			public Builder SetCustomTitle(View customTitleView)
			{
				return Step(d => d.SetCustomTitle(customTitleView));
			}

			Builder AddButton(DialogButtonType which, string text, Action<AlertDialog, int> click)
			{
				return Step(d =>
				{
					d.buttonTexts[(int)which] = text;
					d.buttonClicks[(int)which] = w => click?.Invoke(d, w);
				});
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(DialogButtonType.Positive, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)));
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(DialogButtonType.Negative, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)));
			}

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(DialogButtonType.Neutral, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)));
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				return Step(d =>
				{
					d.items = items;
					d.itemClick = w => handler?.Invoke(d, new DialogClickEventArgs(w));
				});
			}

			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				return Step(d =>
				{
					d.items = items;
					d.singleChoice = true;
					d.checkedItem = checkedItem;
					d.itemClick = w => handler?.Invoke(d, new DialogClickEventArgs(w));
				});
			}

			public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
			{
				return Step(d =>
				{
					d.adapter = adapter;
					d.itemClick = w => handler?.Invoke(d, new DialogClickEventArgs(w));
				});
			}

			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener onCancelListener)
			{
				return Step(d => d.SetOnCancelListener(onCancelListener));
			}

			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener)
			{
				return Step(d => d.SetOnDismissListener(onDismissListener));
			}

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(context, themeResId);
				foreach (var step in steps)
					step(dialog);
				return dialog;
			}

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}
}
