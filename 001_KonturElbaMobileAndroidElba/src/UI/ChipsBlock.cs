/*
 * Wraps a titled ChipGroup, inflated from compound_chips_block, that holds three built-in chips
 * (default, extra and select) plus any chips added at run time. init inflates the layout, hooks
 * the CheckedChange rule and then applies the XML attributes. The CheckedChange rule keeps a
 * non-select chip checked and treats the select chip like a button: when the select chip is
 * checked, the check snaps back to the chip remembered in oldCheckedChip. SetCheckedOldChip uses
 * the same memory. While the select chip is visible, AddChip re-inserts the extra and select chips
 * so they stay last. Chip tags hold Guid strings, which TagExtraChip, OnItemClick and
 * SetCheckedChip parse.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Chip;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ChipsBlock : FrameLayout
    {
        private SpecialTextView title;
        private ChipGroup chipGroup;
        private Chip defaultChip;
        private Chip extraChip;
        private Chip selectChip;
        /// <summary>
        /// Last checked chip other than the select chip. While it is null, every restore falls back
        /// to defaultChip.
        /// </summary>
        private Chip oldCheckedChip;
        /// <summary>
        /// One subscriber list per built-in chip, each driving a single Click handler on its chip.
        /// </summary>
        private readonly ChipClickHandlers extraChipClick = new ChipClickHandlers();
        private readonly ChipClickHandlers selectChipClick = new ChipClickHandlers();
        private readonly ChipClickHandlers defaultChipClick = new ChipClickHandlers();

        /// <summary>
        /// Counts every child of the group, including the spacer views MoveServiceChipsToEnd
        /// inserts, not only chips.
        /// </summary>
        public int ChipsCount => chipGroup.ChildCount;

        public Guid TagExtraChip
        {
            // Throws if the tag is null or is not a Guid string. The setter stores the Guid's
            // string form, so a value set here reads back unchanged.
            get => Guid.Parse(extraChip.Tag.ToString());
            set => extraChip.Tag = value.ToString();
        }

        public string TextExtraChip
        {
            get => extraChip.Text;
            set => extraChip.Text = value;
        }

        public string TextSelectChip
        {
            get => selectChip.Text;
            set => selectChip.Text = value;
        }

        public bool IsCheckedDefaultChip
        {
            get => defaultChip.Checked;
            set => defaultChip.Checked = value;
        }

        public bool IsCheckedExtraChip
        {
            get => extraChip.Checked;
            set => extraChip.Checked = value;
        }

        public ViewStates IsVisibleExtraChip
        {
            get => extraChip.Visibility;
            set => extraChip.Visibility = value;
        }

        public event Action OnClickExtraChip
        {
            // The handlers are invoked by a single Click handler, hooked at the first add, so they
            // keep their place among the chip's other Click handlers (OnItemClick's).
            add => extraChipClick.Add(extraChip, value);
            remove => extraChipClick.Remove(extraChip, value);
        }

        public event Action OnClickSelectChip
        {
            add => selectChipClick.Add(selectChip, value);
            remove => selectChipClick.Remove(selectChip, value);
        }

        public string TextDefaultChip
        {
            get => defaultChip.Text;
            set => defaultChip.Text = value;
        }

        public event Action OnClickDefaultChip
        {
            add => defaultChipClick.Add(defaultChip, value);
            remove => defaultChipClick.Remove(defaultChip, value);
        }

        /// <summary>
        /// The getter always returns null. Each assignment adds one more Click handler to every
        /// chip in the group at that moment. Chips added later through AddChip get none, and
        /// handlers from earlier assignments stay hooked.
        /// </summary>
        public Action<object> OnItemClick
        {
            get => null;
            set
            {
                for (int i = 0; i < chipGroup.ChildCount; i++)
                {
                    var child = chipGroup.GetChildAt(i);

                    if (child is Chip chip)
                    {
                        chip.Click += (_, __) => 
                        {
                            // An untagged chip reports Guid.Empty. A tag that is not a Guid string
                            // throws here, inside the click.
                            var id = chip.Tag != null ? Guid.Parse(chip.Tag.ToString()) : Guid.Empty;
                            value?.Invoke(id); 
                        };
                    }
                }
            }
        }

        public void SetTitle(string text)
        {
            title.Text = text;
        }

        protected ChipsBlock(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        
        /// <summary>
        /// All constructors except the JNI one run init; the JNI one only wraps the existing Java
        /// object.
        /// </summary>
        public ChipsBlock(Context context) : base(context) => init(context, null);

        public ChipsBlock(Context context, IAttributeSet attrs) : base(context, attrs) => init(context, attrs);

        public ChipsBlock(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => init(context, attrs);

        public ChipsBlock(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => init(context, attrs);

        private void init(Context context, IAttributeSet attributSet)
        {
            // Passing this as the root attaches the inflated children to this view, which is why
            // the FindViewById calls on this below find the chips.
            var inflatedView = LayoutInflater.From(context).Inflate(Resource.Layout.compound_chips_block, this);

            title = inflatedView.FindViewById<SpecialTextView>(Resource.Id.title);
            FontHelpers.SetRobotoMedium(title);

            chipGroup = inflatedView.FindViewById<ChipGroup>(Resource.Id.compound_chip_group);
            // The handler reads selectChip and defaultChip only when a check changes, so hooking
            // it before they are looked up on the next lines is fine.
            SetOnlySingleCheckedChip();
            defaultChip = FindViewById<Chip>(Resource.Id.compund_default);
            extraChip = FindViewById<Chip>(Resource.Id.compund_extra);
            selectChip = FindViewById<Chip>(Resource.Id.compund_select);

            // Recycle runs in finally, so the TypedArray is returned even if reading an attribute
            // throws.
            var array = context.ObtainStyledAttributes(attributSet, Resource.Styleable.ChipsBlock);
            try
            {
                var hint = array.GetString(Resource.Styleable.ChipsBlock_defaultChipText);
                // Works as a null check; the default chip keeps the layout's text when the
                // attribute is absent.
                if (hint is string)
                    defaultChip.Text = hint;

                var isWithOutSelectChip = array.GetBoolean(Resource.Styleable.ChipsBlock_withoutSelectChip, false);
                // The attribute defaults to false, which hides the select chip (Gone). While it is
                // hidden, AddChip skips the reordering.
                selectChip.Visibility = isWithOutSelectChip ? ViewStates.Visible : ViewStates.Gone;

                var textSelectChip = array.GetString(Resource.Styleable.ChipsBlock_TextSelectChip);
                if (textSelectChip != null)
                    selectChip.Text = textSelectChip;

                var titleText = array.GetString(Resource.Styleable.ChipsBlock_titleText);
                if (titleText != null)
                    title.Text = titleText;
            }
            finally
            {
                array?.Recycle();
            }
        }

        private void SetOnlySingleCheckedChip()
        {
            // Runs on every check change and walks all children that are chips. It remembers the
            // newly checked chip, locks it against being tapped off, and restores a check when the
            // select chip or nothing ends up checked.
            chipGroup.CheckedChange += (_, __) =>
            {
                for (int i = 0; i < chipGroup.ChildCount; i++)
                {
                    if (chipGroup.GetChildAt(i) is Chip)
                    {
                        var chip = (Chip)chipGroup.GetChildAt(i);
                        // When the select chip becomes checked and an earlier chip is known, that
                        // chip is checked again, so the select chip never holds the selection for
                        // long.
                        if (chipGroup.CheckedChipId == selectChip.Id && oldCheckedChip != null)
                            oldCheckedChip.Checked = true;
                        if (chip.Id == chipGroup.CheckedChipId && chip.Id != selectChip.Id)
                            oldCheckedChip = chip;
                        if (chip.Id != selectChip.Id)
                            chip.Clickable = chip.Id != chipGroup.CheckedChipId ? true : false;
                        // CheckedChipId -1 means nothing is checked. The remembered chip is
                        // re-checked, or defaultChip if none was remembered yet.
                        if (chipGroup.CheckedChipId == -1)
                        {
                            if (oldCheckedChip == null)
                                defaultChip.Checked = true;
                            else
                                oldCheckedChip.Checked = true;
                        }                               
                    }
                }
            };
        }

        /// <summary>
        /// Restores the check with the same fallback as the CheckedChange rule, e.g. after the
        /// select chip's action is finished.
        /// </summary>
        public void SetCheckedOldChip()
        {
            if (oldCheckedChip == null)
                defaultChip.Checked = true;
            else
                oldCheckedChip.Checked = true;
        }

        /// <summary>
        /// Checks each tagged chip whose tag parses to id and unchecks the other tagged chips.
        /// Untagged chips are left as they are, and a tag that is not a Guid string throws.
        /// </summary>
        public void SetCheckedChip(Guid id)
        {
            for (int i = 0; i < chipGroup.ChildCount; i++)
            {
                if (chipGroup.GetChildAt(i) is Chip)
                {
                    var chip = (Chip)chipGroup.GetChildAt(i);
                    if (chip.Tag != null)
                        chip.Checked = Guid.Parse(chip.Tag.ToString()) == id;
                }
            }
        }

        public void AddChip(Chip chip, bool isSelectChipStartOver = false)
        {
            chipGroup.AddView(chip);
            if (isSelectChipStartOver)
            {
                // An end margin as wide as the screen leaves no room after the chip on its row, so
                // the ChipGroup's flow layout wraps the next view to a new line.
                if (chip.LayoutParameters is ViewGroup.MarginLayoutParams marginLayout)
                {
                    marginLayout.MarginEnd = Resources.System.DisplayMetrics.WidthPixels;
                    chip.LayoutParameters = marginLayout;
                }
            }

            // With the select chip hidden, new chips are simply appended after whatever is already
            // in the group.
            if (selectChip.Visibility == ViewStates.Visible)
            {
                MoveServiceChipsToEnd(isSelectChipStartOver);
            }
        }

        /// <summary>
        /// Removes the extra and select chips and appends them again after the chips added so far.
        /// </summary>
        private void MoveServiceChipsToEnd(bool isSelectChipStartOver)
        {
            chipGroup.RemoveView(selectChip);
            chipGroup.RemoveView(extraChip);

            if (isSelectChipStartOver)
            {
                // A disabled blank view, at least 15 px high, that also gets a screen-wide end
                // margin. It therefore takes a row of its own, adding a gap before the extra and
                // select chips.
                var view = new View(Context);
                view.SetMinimumHeight(15);
                view.Enabled = false;
                chipGroup.AddView(view);
                if (view.LayoutParameters is ViewGroup.MarginLayoutParams marginLayout)
                {
                    marginLayout.MarginEnd = Resources.System.DisplayMetrics.WidthPixels;
                    view.LayoutParameters = marginLayout;
                }
            }
            // The extra chip goes back before the select chip, so the select chip ends up last.
            chipGroup.AddView(extraChip);
            chipGroup.AddView(selectChip);
        }

        /// <summary>
        /// The Action handlers of one chip's click, invoked by a single Click handler that is
        /// hooked while any are added, so a removed handler is really gone.
        /// </summary>
        private class ChipClickHandlers
        {
            /// <summary>
            /// Combined delegate of the subscribers; it returns to null when the last one is
            /// removed.
            /// </summary>
            private Action handlers;

            public void Add(Chip chip, Action value)
            {
                if (handlers == null)
                    chip.Click += OnClick;
                handlers += value;
            }

            public void Remove(Chip chip, Action value)
            {
                handlers -= value;
                if (handlers == null)
                    chip.Click -= OnClick;
            }

            /// <summary>
            /// A single Click handler that runs every current subscriber in the order they were
            /// added.
            /// </summary>
            private void OnClick(object sender, EventArgs e) => handlers?.Invoke();
        }
    }
}
