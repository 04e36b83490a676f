// Stand-in for Android.Support.Design.Chip Chip and ChipGroup (Xamarin.Android.Support.Design): chips with text, colours, a close icon and a checked state; a single-selection group keeps one chip checked.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Chip
{
	using View = Android.Views.View;

	public class Chip : CompoundButton
	{
		IOnClickListener closeIconListener;

		public Chip(Context context) : this(context, null)
		{
		}

		public Chip(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public Chip(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("checkable", out value))
				Checkable = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("closeIconVisible", out value) || values.TryGetValue("closeIconEnabled", out value))
				CloseIconVisible = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("checkedIconVisible", out value) || values.TryGetValue("checkedIconEnabled", out value))
				CheckedIconVisible = AttributeValues.ParseBoolean(value, true);
		}

		// Only a checkable chip changes its checked state.
		public bool Checkable { get; set; }

		public override bool Checked
		{
			get { return base.Checked; }
			set
			{
				if (Checkable || !value)
					base.Checked = value;
			}
		}

		public bool CloseIconVisible { get; set; }

		public bool CheckedIconVisible { get; set; } = true;

		public ColorStateList ChipBackgroundColor { get; set; }

		public ColorStateList ChipStrokeColor { get; set; }

		public float ChipStrokeWidth { get; set; }

		public ColorStateList CloseIconTint { get; set; }

		public void SetOnCloseIconClickListener(IOnClickListener listener)
		{
			// The listener is only stored; nothing here calls it, whereas the real chip calls it
			// when its close icon is tapped.
			closeIconListener = listener;
		}
	}

	public class ChipGroup : ViewGroup
	{
		int checkedId = View.NoId;
		bool protectFromCheckedChange;
		readonly CheckedStateTracker tracker;

		public ChipGroup(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ChipGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			tracker = new CheckedStateTracker(this);
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("singleSelection", out value))
				SingleSelection = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("singleLine", out value))
				SingleLine = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("checkedChip", out value))
				checkedId = AttributeValues.ResolveId(context, value);
		}

		public bool SingleSelection { get; set; }

		public bool SingleLine { get; set; }

		// Only a single-selection group reports its checked chip.
		public int CheckedChipId
		{
			get { return SingleSelection ? checkedId : View.NoId; }
		}

		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			var chip = child as Chip;
			if (chip != null)
			{
				if (chip.Id == View.NoId)
					chip.Id = View.GenerateViewId();
				if (chip.Checked)
				{
					if (checkedId != View.NoId && SingleSelection)
					{
						protectFromCheckedChange = true;
						SetCheckedStateForView(checkedId, false);
						protectFromCheckedChange = false;
					}
					SetCheckedId(chip.Id);
				}
				chip.GroupListener = tracker;
			}
			base.AddView(child, index, @params);
		}

		public override void RemoveViewAt(int index)
		{
			var chip = GetChildAt(index) as Chip;
			if (chip != null)
				chip.GroupListener = null;
			base.RemoveViewAt(index);
		}

		void SetCheckedId(int id)
		{
			checkedId = id;
			if (SingleSelection)
			{
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, id));
			}
		}

		void SetCheckedStateForView(int viewId, bool @checked)
		{
			var chip = FindViewById(viewId) as Chip;
			if (chip != null)
			{
				protectFromCheckedChange = true;
				chip.Checked = @checked;
				protectFromCheckedChange = false;
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		sealed class CheckedStateTracker : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
		{
			readonly ChipGroup group;

			public CheckedStateTracker(ChipGroup group)
			{
				this.group = group;
			}

			public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
			{
				if (group.protectFromCheckedChange)
					return;
				int id = buttonView.Id;
				if (isChecked)
				{
					if (group.checkedId != View.NoId && group.checkedId != id && group.SingleSelection)
						group.SetCheckedStateForView(group.checkedId, false);
					group.SetCheckedId(id);
				}
				else if (group.checkedId == id)
					group.SetCheckedId(View.NoId);
			}
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(ChipGroup group, int checkedId)
			{
				Group = group;
				CheckedId = checkedId;
			}

			public ChipGroup Group { get; }

			public int CheckedId { get; }
		}
	}
}
