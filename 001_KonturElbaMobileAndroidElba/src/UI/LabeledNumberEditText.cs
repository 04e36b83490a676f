/*
 * A floating-label numeric input that wraps a NumberEditText inside SpecialTextInputLayout and
 * re-exposes its text, Sum and events. Both value setters turn off the hint animation during the
 * assignment and can move focus into the editor. The maximum input length can be applied only once
 * per instance, whether from XML in Init or by a later SetMaxLength call.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LabeledNumberEditText : SpecialTextInputLayout
    {
        /// <summary>
        /// Protected so derived controls can reach the wrapped editor directly.
        /// </summary>
        protected NumberEditText numberEditText;
        public LabeledNumberEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledNumberEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs);
        }

        public LabeledNumberEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public LabeledNumberEditText(Context context) : base(context)
        {
            Init(context, null);
        }

        /// <summary>
        /// When true, setting Text or Sum also requests focus on the editor, while hint animation
        /// is still disabled.
        /// </summary>
        public bool RequestFocusOnChangeText { get; set; }

        public void SelectAllText()
        {
            // The editor is made selectable before SelectAll so the selection can be shown.
            numberEditText.SetTextIsSelectable(true);
            numberEditText.SelectAll();
        }
        
        public string Text
        {
            get => numberEditText.Text;
            set
            {
                HintAnimationEnabled = false;
                numberEditText.Text = value;
                if (RequestFocusOnChangeText) numberEditText.RequestFocus();
                HintAnimationEnabled = true;
            }
        }

        public decimal? Sum
        {
            get => numberEditText.Sum;
            set
            {
                HintAnimationEnabled = false;
                numberEditText.Sum = value;
                if (RequestFocusOnChangeText) numberEditText.RequestFocus();
                HintAnimationEnabled = true;
            }
        }

        public event Action AfterLostFocus
        {
            add
            {
                numberEditText.FocusChange += (_, focusEventArgs) =>
                {
                    if (!focusEventArgs.HasFocus) value();
                };
            }
            remove
            {
            }
        }

        public event Action OnTextChanged
        {
            add
            {
                numberEditText.TextChanged += (sender, args) => value();
            }
            remove
            {
            }
        }

        /// <summary>
        /// Subscribes the caller's delegate directly to the editor's SumChanged event instead of
        /// wrapping it.
        /// </summary>
        public event Action SumChanged
        {
            add => numberEditText.SumChanged += value;
            remove
            {
            }
        }

        public event Action WhenClick
        {
            add
            {
                numberEditText.Click += (_, __) => value();
                Click += (_, __) => value();
            }
            remove
            {
            }
        }

        public bool IsVisible
        {
            get => Visibility == ViewStates.Visible;
            set => Visibility = value.ToVisible();
        }

        private void Init(Context context, IAttributeSet attributSet)
        {
            numberEditText = new NumberEditText(new ContextThemeWrapper(context, Resource.Style.SpecialEditText));

            LinearLayout.LayoutParams lenearLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            numberEditText.SetMaxLines(1);
            
            AddView(numberEditText, lenearLayoutParams);
            
            
            TypedArray styledAttributes = null;
            try
            {
                styledAttributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.LabeledNumberEditText);
                var hint = styledAttributes.GetText(0);
                
                if (hint != null)
                {
                    Hint = hint;
                }

                // Index 1 of the styleable is the maximum length. A positive value goes through
                // SetMaxLength, so a later code call to SetMaxLength on the same instance throws.
                var maxLength = styledAttributes.GetInteger(1, 0);
                if (maxLength > 0)
                {
                    SetMaxLength(maxLength);
                }
            }
            finally
            {
                styledAttributes?.Recycle();
            }
        }

        bool MaxLengthSetted { get; set; }

        /// <summary>
        /// Installs a length filter that replaces the editor's filter array. It throws on a second
        /// call, so a limit set in XML cannot be changed from code.
        /// </summary>
        public void SetMaxLength(int maxLength)
        {
            if (MaxLengthSetted)
                throw new Exception("Max length already setted");
            
            MaxLengthSetted = true;
            
            numberEditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
        }
    }
}
