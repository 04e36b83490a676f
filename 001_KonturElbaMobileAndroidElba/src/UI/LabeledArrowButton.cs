/*
 * A compound row control that shows a caption with an optional small hint line above it and an
 * arrow image that marks it as tappable. Construction inflates the layout, caches the child views,
 * sets default colors and then applies the XML hint and text. After that, every change to text,
 * hint or either color goes through recalcItemsVisibility, which decides what the caption shows,
 * in which color, and whether the hint line is visible. CanBeClicked switches clickability,
 * focusability and the arrow's visibility together.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Helpers;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LabeledArrowButton : FrameLayout
    {
        /// <summary>
        /// Raw caption value; the caption view shows the hint instead while this is not filled.
        /// </summary>
        private string text;
        private string hint;
        private TextView hintTextView;
        private TextView captionTextView;
        private Color hintColor;
        private Color textColor;
        private View arrowImage;

        public LabeledArrowButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledArrowButton(Context context) : base(context)
        {
            init(context, null);
        }
        
        public LabeledArrowButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public LabeledArrowButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            init(context, attrs);
        }
        
        public LabeledArrowButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            init(context, attrs);
        }
  
        /// <summary>
        /// Keeps three things in step: a non-clickable row is also not focusable and hides its
        /// arrow, so it does not look tappable.
        /// </summary>
        public bool CanBeClicked
        {
            get => Clickable;
            set
            {
                Clickable = value;
                Focusable = value;
                arrowImage.Visibility = value.ToVisible();
            }
        }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                recalcItemsVisibility();
            }
        }

        public Color TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                recalcItemsVisibility();
            }
        }

        public Color HintColor
        {
            get => hintColor;
            set
            {
                hintColor = value;
                recalcItemsVisibility();
            }
        }

        public string Hint
        {
            get => hint;
            set
            {
                hint = value;
                recalcItemsVisibility();
            }
        }

        /// <summary>
        /// Text is assigned first, which runs recalcItemsVisibility and writes the plain string
        /// into the caption. The formatted value then overwrites it so its spans survive. In the
        /// reverse order the plain string would replace the styling.
        /// </summary>
        public ICharSequence TextFormatted
        {
            get => captionTextView.TextFormatted;

            set
            {
                Text = value.ToString();

                captionTextView.TextFormatted = value;
            }
        }

        /// <summary>
        /// Derives the whole visible state from the fields. For example, text "" with hint "Date"
        /// shows "Date" in the caption in hintColor and hides the hint line. Text "5" with hint
        /// "Date" shows "5" in textColor with "Date" visible above it.
        /// </summary>
        private void recalcItemsVisibility()
        {
            hintTextView.Text = hint;
            var isTextFilled = text.IsFilled();
            var hintFilled = hint.IsFilled();
            captionTextView.Text = isTextFilled ? text : hint;
            hintTextView.Visibility = (isTextFilled && hintFilled).ToVisible();
            captionTextView.SetTextColor(isTextFilled ? textColor : hintColor);
            hintTextView.SetTextColor(hintColor);
        }
 
        private void init(Context context, IAttributeSet attributSet)
        {
            var inflater = (LayoutInflater) Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.control_labeled_arrow_button, this);
            
            arrowImage = FindViewById(Resource.Id.ivArrow);

            hintTextView = FindViewById<TextView>(Resource.Id.hintTextView);
            captionTextView = FindViewById<TextView>(Resource.Id.captionTextView);

            hintTextView.Text = "";
            captionTextView.Text = "";

            Focusable = true;
            Clickable = true;

            UIHelpersAndroid.AddClickRippleAnimation(this, context);
            
            // Colors are set before the styled attributes are read because assigning Text below
            // runs recalcItemsVisibility, which uses both colors.
            textColor = UIHelpersAndroid.GetColorObjectCrossplatform(Context, Resource.Color.negroBasic);
            hintColor = UIHelpersAndroid.GetColorObjectCrossplatform(Context, Resource.Color.blackPointOne);
            
            
            TypedArray styledAttributes = null;
            try
            {
                styledAttributes = context.ObtainStyledAttributes(attributSet,
                    Resource.Styleable.LabeledArrowButton);

                // The hint goes straight into the field without a recalculation. The Text
                // assignment on the next line then recalculates once with both values in place.
                hint = styledAttributes.GetString(0);
                Text = styledAttributes.GetString(1);
            }
            finally
            {
                // TypedArray instances are pooled and must be recycled. The finally block does
                // this even if reading an attribute throws.
                styledAttributes?.Recycle();
            }   
        }

        /// <summary>
        /// Lets the caption wrap and re-centres the arrow vertically with a small top margin. The
        /// cast requires the arrow's parent in the inflated layout to be a LinearLayout.
        /// </summary>
        public void TurnOnMultilineCaption()
        {
            
            captionTextView.SetMaxLines(9999);
            var layoutParams = (LinearLayout.LayoutParams)arrowImage.LayoutParameters;
            layoutParams.Gravity = GravityFlags.CenterVertical;
            layoutParams.BottomMargin = 0;
            // The density is truncated to int before multiplying. At density 2.625 the margin is 4
            // * 2 = 8 px.
            layoutParams.TopMargin = 4 * ((int) Resources.System.DisplayMetrics.Density);
            arrowImage.LayoutParameters = layoutParams;
        }
    }
}
