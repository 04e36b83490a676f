/*
 * Wraps a LabeledEditText and an arrow image in one frame that acts as a labeled, tappable field.
 * Hint, Text, Html, warning text and validation are forwarded to the inner control, and writing
 * Text or Html also resets validation to success. The arrow's visibility depends on both ShowArrow
 * and Enabled, which share the needShowArrow flag. WhenClick subscribers run on clicks of either
 * the inner control or this frame.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class QuasiEditLabeledArrowButton : FrameLayout, IValidatable
    {
        private LabeledEditText labeledEditText;
        private ImageView arrowImageView;

        private void init(Context context, IAttributeSet attributSet)
        {
            var view = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            view.Inflate(Resource.Layout.QuasiEditLabeledArrowButton, this, true);

            labeledEditText = FindViewById<LabeledEditText>(Resource.Id.labeledEditText);
            // The transparent right drawable draws nothing, but it makes the 20 px drawable
            // padding take effect at the text's right end.
            labeledEditText.EditText.CompoundDrawablePadding = 20;
            labeledEditText.EditText.SetCompoundDrawables(null, null,
                new ColorDrawable(Color.Transparent), null);
            arrowImageView = FindViewById<ImageView>(Resource.Id.arrowImageView);

            TypedArray attributes = null;
            // The finally block recycles the TypedArray even when reading fails; attributes stays
            // null if ObtainStyledAttributes itself throws.
            try
            {
                attributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.QuasiEditLabeledArrowButton);
                Hint = attributes.GetString(Resource.Styleable.QuasiEditLabeledButton_Hint);
                Text = attributes.GetString(Resource.Styleable.QuasiEditLabeledButton_Text);
            }
            finally
            {
                attributes?.Recycle();
            }
        }

        public string WarningText
        {
            get => labeledEditText.WarningText;
            set
            {
                labeledEditText.WarningText = value;
                // The arrow is moved only in this mode: its top margin is 72 px with no warning
                // and 48 px when a warning is shown.
                if (ShouldNotMoveHintOnWarning)
                    ((RelativeLayout.LayoutParams) arrowImageView.LayoutParameters).TopMargin = value == null ? 72 : 48;
            }
        }

        public bool ShouldNotMoveHintOnWarning
        {
            get => labeledEditText.ShouldNotMoveHintOnWarning; 
            set => labeledEditText.ShouldNotMoveHintOnWarning = value;
        }

        public string Hint
        {
            get => labeledEditText.Hint;
            set => labeledEditText.Hint = value;
        }

        public string Text
        {
            get => labeledEditText.Text;
            set
            {
                labeledEditText.Text = value;
                // Writing a value clears any error shown for the previous one.
                SetValidationResult(ValidationResult.Success());

            }
        }

        public string Html
        {
            get => labeledEditText.Html;
            set
            {
                labeledEditText.Html = value;
                SetValidationResult(ValidationResult.Success());
            }
        }

        public bool IsVisible
        {
            get => Visibility == ViewStates.Visible;
            set => Visibility = value.ToVisible();
        }

        public bool ShowArrow
        {
            // Reports the actual visibility, which Enabled can override, rather than the last
            // value set.
            get => arrowImageView.Visibility == ViewStates.Visible; 
            set
            {
                // Remembered so that Enabled can restore the arrow when the view is enabled again.
                needShowArrow = value;
                arrowImageView.Visibility = value.ToVisible();
                labeledEditText.ShowUnderline = value;
            }
        }

        private bool needShowArrow = true;

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                labeledEditText.Enabled = value;
                // The arrow is visible only when the view is enabled and ShowArrow allows it. For
                // example, setting ShowArrow to false, then Enabled to false and back to true,
                // leaves the arrow Gone.
                arrowImageView.Visibility = value && needShowArrow ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public QuasiEditLabeledArrowButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public QuasiEditLabeledArrowButton(Context context) : base(context)
        {
            init(context, null);
        }

        public QuasiEditLabeledArrowButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public QuasiEditLabeledArrowButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
            init(context, attrs);
        }

        public QuasiEditLabeledArrowButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(context, attrs);
        }

        public event Action WhenClick
        {
            add
            {
                labeledEditText.WhenClick += value;

                // The same handler is also attached to this frame's Click, so it also runs when
                // the frame itself is clicked.
                Click += (_, __) => { value(); };
            }
            remove { }
        }

        public void SetValidationResult(ValidationResult result)
        {
            labeledEditText.SetValidationResult(result);
        }
    }
}
