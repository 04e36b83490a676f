// Stand-in for Android.Widget EditText, Button, CompoundButton, CheckBox and RadioButton (Mono.Android): checked state, toggling on click, and the checked-change listener and event.
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class EditText : TextView
	{
		public EditText(Context context) : this(context, null)
		{
		}

		public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Focusable = true;
			FocusableInTouchMode = true;
			Clickable = true;
			if (InputType == InputTypes.Null && !AttributeValues.Of(attrs).ContainsKey("inputType"))
				InputType = InputTypes.ClassText;
		}

		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override bool DefaultEditable
		{
			get { return true; }
		}

		/// <summary>
		/// Only stored: nothing in this stub reads it, unlike Android, where it decides whether
		/// focusing the field opens the soft keyboard.
		/// </summary>
		public bool ShowSoftInputOnFocus { get; set; } = true;

		public void SetSelection(int index)
		{
			SetSelectionInternal(index, index);
		}

		public void SelectAll()
		{
			SetSelectionInternal(0, Length());
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : this(context, null)
		{
		}

		public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Focusable = true;
			Clickable = true;
		}

		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public interface ICheckable : IJavaObject
	{
		bool Checked { get; set; }

		void Toggle();
	}

	public abstract class CompoundButton : Button, ICheckable
	{
		bool @checked;
		bool broadcasting;
		IOnCheckedChangeListener onCheckedChangeListener;

		// A group that keeps track of its buttons hears every change too.
		internal IOnCheckedChangeListener GroupListener;

		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			string value;
			if (AttributeValues.Of(attrs).TryGetValue("checked", out value))
				@checked = AttributeValues.ParseBoolean(value, false);
		}

		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// A change of state tells the listener once; a change made inside the listener does not tell it again.
		public virtual bool Checked
		{
			get { return @checked; }
			set
			{
				if (@checked == value)
					return;
				@checked = value;
				if (broadcasting)
					return;
				broadcasting = true;
				try
				{
					onCheckedChangeListener?.OnCheckedChanged(this, @checked);
					GroupListener?.OnCheckedChanged(this, @checked);
				}
				finally
				{
					broadcasting = false;
				}
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		// A tap toggles first, then the click listener runs.
		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener listener)
		{
			onCheckedChangeListener = listener;
		}

		CheckedChangeRelay checkedRelay;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange
		{
			add
			{
				if (checkedRelay == null)
				{
					checkedRelay = new CheckedChangeRelay(this);
					SetOnCheckedChangeListener(checkedRelay);
				}
				checkedRelay.Handler += value;
			}
			remove
			{
				if (checkedRelay != null)
					checkedRelay.Handler -= value;
			}
		}

		sealed class CheckedChangeRelay : Java.Lang.Object, IOnCheckedChangeListener
		{
			readonly object sender;
			public EventHandler<CheckedChangeEventArgs> Handler;

			public CheckedChangeRelay(object sender)
			{
				this.sender = sender;
			}

			public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
			{
				Handler?.Invoke(sender, new CheckedChangeEventArgs(isChecked));
			}
		}

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : this(context, null)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// A radio button is checked by a tap, never unchecked by one.
		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}
	}
}
