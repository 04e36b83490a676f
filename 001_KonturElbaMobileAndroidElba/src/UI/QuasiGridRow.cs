/*
 * Lays views out as one row of a grid. It is a horizontal LinearLayout whose WeightSum equals
 * Columns, so each view pushed with width 0 and weight 1 takes an equal share of the width. Rows
 * come from Create and are filled through TryPushView until IsFilled. EnableBottomSpacing adds a
 * gap below the row of the same size as the gap between its cells.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class QuasiGridRow : LinearLayout
    {
        protected QuasiGridRow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public QuasiGridRow(Context context) : base(context)
		{
            Init();
        }

        public QuasiGridRow(Context context, IAttributeSet attrs) : base(context, attrs)
		{
            Init();
        }

        public QuasiGridRow(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
            Init();
        }

        public QuasiGridRow(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
            Init();
        }

		private void Init()
        {
            Columns = 2;
            Orientation = Orientation.Horizontal;
            // spaceSmall in pixels, used both between cells and as the optional bottom spacing.
            calculatedMargin = Context.Resources.GetDimensionPixelSize(Resource.Dimension.spaceSmall);
        }

        public int Columns
        {
            get => columns;
            set
            {
                columns = value;
                // For example, Columns 3 gives WeightSum 3, so each weight-1 cell gets a third of
                // the width left after margins.
                WeightSum = value;
            }
        }

        /// <summary>
        /// Cells still free; for example, Columns 3 with two views pushed gives 1.
        /// </summary>
        public int TailCount => Columns - currentCount;

        public bool IsFilled => Columns == currentCount;

        /// <summary>
        /// Returns false without adding anything when the row is already full.
        /// </summary>
        public bool TryPushView(View view)
        {
            if (Columns == currentCount)
                return false;

            var imageParams = new LayoutParams(0, LayoutParams.MatchParent, 1);
            // Only cells after the first get a left margin, so the gaps sit between cells and none
            // at the row's edges.
            if (currentCount != 0)
                imageParams.LeftMargin = calculatedMargin;
            view.LayoutParameters = imageParams;
            AddView(view);
            currentCount++;
            return true;
        }

        public static QuasiGridRow Create(Context context, int columns) => 
            new QuasiGridRow(context) {LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent), Columns = columns };


        public void EnableBottomSpacing(bool enabled) => 
            ((MarginLayoutParams)(LayoutParams)LayoutParameters).BottomMargin = enabled ? calculatedMargin : 0;

		private int calculatedMargin;
        /// <summary>
        /// Counts only views added through TryPushView.
        /// </summary>
        private int currentCount;
        private int columns;
    }
}
