/*
 * FrameLayout wrapping a ChipGroup inflated from layout. Add, remove, clear and index lookup are
 * forwarded to the group, and SetEnabled switches all chips at once. The JNI constructor skips
 * init, which leaves the group null on that path.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Support.Design.Chip;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class HorizontalChipsBlock : FrameLayout
    {
        private ChipGroup chipGroup;

        #region constructors

        protected HorizontalChipsBlock(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public HorizontalChipsBlock(Context context)
            : base(context)
        {
            this.init(context);
        }

        public HorizontalChipsBlock(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.init(context, attrs);
        }

        public HorizontalChipsBlock(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.init(context, attrs);
        }

        public HorizontalChipsBlock(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.init(context, attrs);
        }

        #endregion
        #region метоы работающие с интерфейсом

        public void AddChip(Chip chip)
        {
            this.chipGroup.AddView(chip);
        }

        public void RemoveChip(Chip chip)
        {
            this.chipGroup.RemoveView(chip);
        }

        public void RemoveAllChip()
        {
            this.chipGroup.RemoveAllViews();
        }

        public Chip GetChip(int index)
        {
            // An index out of range gives a null child from GetChildAt and so returns null. A
            // child that is not a Chip makes the cast throw.
            return (Chip)this.chipGroup.GetChildAt(index);
        }

        public void SetEnabled(bool enabled)
        {
            // Children that are not chips are skipped.
            for (var i = 0; i < this.chipGroup.ChildCount; i++)
            {
                if (this.chipGroup.GetChildAt(i) is Chip chip)
                {
                    chip.Enabled = enabled;
                    // Disabled chips also lose their close icon, and enabling shows it again.
                    chip.CloseIconVisible = enabled;
                }
            }
        }

        #endregion
        #region методы работающие с аттрибутами

        private void init(Context context, IAttributeSet attributSet = null)
        {
            // Inflating with this as the root attaches the layout inside this view, so the group
            // lookup finds it.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.control_horizontal_chips_block, this);
            this.chipGroup = view.FindViewById<ChipGroup>(Resource.Id.control_horizontalChipsBlock_chipGroup);
            #endregion
        }
    }
}
