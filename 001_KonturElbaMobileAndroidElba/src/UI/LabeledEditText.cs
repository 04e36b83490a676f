/*
 * A floating-label text input built on SpecialTextInputLayout around a SpecialEditText created in
 * code. Init applies XML options in a fixed order: hint, read-only, single line, maximum length,
 * then input type. Text and Html setters suppress the label animation while the value changes.
 * ShowUnderline toggles both the layout's box background mode and the editor's own background,
 * caching the original background so it can be restored. The events are parameterless wrappers
 * over the inner editor's focus, text and click events.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LabeledEditText : SpecialTextInputLayout
    {
        private SpecialEditText editText;

        /// <summary>
        /// The editor's background as first seen by ShowUnderline. It is restored whenever the
        /// underline is turned back on.
        /// </summary>
        private Drawable OldBackground;
        private bool showUnderline = true;
        
        public LabeledEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs);
        }

        public LabeledEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public LabeledEditText(Context context) : base(context)
        {
            Init(context, null);
        }

        public string Text
        {
            get => editText.Text;
            set
            {
                HintAnimationEnabled = false;
                editText.Text = value;
                HintAnimationEnabled = true;
            }
        }

        /// <summary>
        /// The getter returns the editor's plain text, so markup set here does not come back out. A
        /// null value stays null instead of being parsed.
        /// </summary>
        public string Html
        {
            get
            {
                return editText.Text;
            }
            
            set
            {
                HintAnimationEnabled = false;
                editText.TextFormatted = value?.FromHtml();
                HintAnimationEnabled = true;
            }
        }
        
        public bool IsVisible
        {
            get => Visibility == ViewStates.Visible;
            set => Visibility = value.ToVisible();
        }

        /// <summary>
        /// Runs the handler only when the inner editor gains focus. Losing focus is handled
        /// separately by AfterLostFocus.
        /// </summary>
        public event Action Focused
        {
            add
            {
                editText.FocusChange += (_, focusEventArgs) =>
                {
                    if (focusEventArgs.HasFocus) {
                        value();
                    }
                };
            }
            remove
            {
            }
        }

        /// <summary>
        /// The background is cached only once, before the first time it is replaced with the
        /// transparent drawable. Repeated toggles therefore restore the real original, not the
        /// transparent one.
        /// </summary>
        public bool ShowUnderline
        {
            get => showUnderline;
            set
            {
                showUnderline = value;
                SetBoxBackgroundMode(value ? BoxBackgroundFilled : BoxBackgroundNone);
                if (OldBackground == null)
                    OldBackground = editText.Background;
                editText.Background = value ? OldBackground : UIHelpersAndroid.GetColorDrawableCrossplatform(editText.Context, Resource.Color.transparent);
            }
        }

        public event Action AfterLostFocus
        {
            add
            {
                editText.FocusChange += (_, focusEventArgs) =>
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
                editText.TextChanged += (sender, args) => value();
            }
            remove
            {
            }
        }

        /// <summary>
        /// Hooked to both the inner editor and the layout itself, so taps on the label area also
        /// raise it.
        /// </summary>
        public event Action WhenClick
        {
            add
            {
                editText.Click += (_, __) => value();
                Click += (_, __) => value();
            }
            remove
            {
            }
        }

        public void Focus()
        {
            editText.RequestFocus();
        }

        private void Init(Context context, IAttributeSet attributSet)
        {
            editText = new SpecialEditText(new ContextThemeWrapper(context, Resource.Style.SpecialEditText));

            LinearLayout.LayoutParams lenearLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            AddView(editText, lenearLayoutParams);

            TypedArray styledAttributes = null;
            try
            {
                styledAttributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.LabeledEditText);

                // Attribute indices follow the LabeledEditText styleable: 1 hint, 6 read-only, 4
                // single line, 2 maximum length, and 0, 5 and 3 for the input type.
                var hint = styledAttributes.GetText(1);
                if (hint != null)
                {
                    Hint = hint;
                }

                // Read-only mode takes away focus and the key listener, so no keyboard input
                // reaches the editor, while Click still fires.
                if (styledAttributes.GetBoolean(6, false))
                { 
                    editText.Focusable = false;
                    editText.KeyListener = null;
                }
                if (styledAttributes.GetBoolean(4, false))
                {
                    editText.SetSingleLine(true);
                    editText.SetMaxLines(1);
                }

                var maxLength = styledAttributes.GetInteger(2, 0);
                if (maxLength > 0)
                {
                    // A positive length installs a filter that stops input beyond that many
                    // characters. Zero or a missing value means no limit.
                    editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
                }

                // Each flag overwrites InputType, so the last true flag in this order wins. With
                // both the email and phone flags set, the field ends up as a phone input.
                if (styledAttributes.GetBoolean(0, false))
                {
                    editText.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                }
                if (styledAttributes.GetBoolean(5, false))
                {
                    editText.InputType = InputTypes.ClassText | InputTypes.TextVariationUri;
                }
                if (styledAttributes.GetBoolean(3, false))
                {
                    editText.InputType = InputTypes.ClassPhone;
                }
            }
            finally
            {
                styledAttributes?.Recycle();
            }
        }

        public void SetSelection(int index)
        {
            editText.SetSelection(index);
        }

        public void SelectAll()
        {
            editText.SelectAll();
        }
    }
}
