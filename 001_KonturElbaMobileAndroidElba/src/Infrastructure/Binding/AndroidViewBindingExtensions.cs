/*
 * Gives Android views the small adapters that binders use: HTML strings turned into styled text,
 * booleans turned into visibility states, and view events turned into Action<Action> subscribers.
 * A binder calls a subscriber once with its handler, for example
 * binder.BindAction(button.OnClick(), handler). Each call of a returned subscriber attaches one
 * more event handler, and none is ever removed. Native events get a lambda that drops their
 * arguments, while custom controls with plain Action events get the handler attached directly.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Java.Lang;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Class = Java.Lang.Class;
using ViewStates = Android.Views.ViewStates;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding
{
    public static class AndroidViewBindingExtensions
    {
        public static ISpanned FromHtml(this string value, bool withUnderline = true)
        {
            // Input the helper reports as not filled gives an empty spannable rather than going to
            // the HTML parser.
            if (value.IsNotFilled())
                return new SpannableString("");
            // On API 24 and above, the overload that takes a mode is used with legacy mode, which
            // keeps the block spacing of the older single-argument call used below 24.
            var result = (int)Build.VERSION.SdkInt >= 24
                ? Html.FromHtml(value, FromHtmlOptions.ModeLegacy)
                : Html.FromHtml(value);
            if (!withUnderline)
            {
                // Finds every URLSpan over the whole text. Each link range then gets a
                // NoUnderlineSpan over the same start and end, so links stay clickable but are
                // drawn without an underline.
                var urlSpans = result.GetSpans(0, result.Length(), Class.FromType(typeof(URLSpan)));
                foreach (var span in urlSpans)
                {
                    ((ISpannable)result).SetSpan(new NoUnderlineSpan(), result.GetSpanStart(span),
                        result.GetSpanEnd(span), 0);
                }
            }

            return result;
        }

        public static ViewStates ToVisibleInvisibleMode(this bool value)
        {
            // Invisible hides the view but keeps its layout space, unlike ToVisible below, which
            // uses Gone and frees the space.
            return value == false ? ViewStates.Invisible : ViewStates.Visible;
        }

        public static ViewStates ToVisible(this bool value)
        {
            return value == false ? ViewStates.Gone : ViewStates.Visible;
        }

        public static void SetVisibility(this View view, ViewStates state)
        {
            // A null view is skipped, so callers can pass views that may not be inflated.
            if (view != null)
                view.Visibility = state;
        }

        public static Action<Action> OnClick(this View view)
        {
            // Each time the returned subscriber runs, another Click handler is added. Binding the
            // same view twice makes the action fire twice per tap.
            return action => { view.Click += (_, __) => action.Invoke(); };
        }

        public static Action<Action> OnLongClick(this View view)
        {
            return action => { view.LongClick += (_, __) => action.Invoke(); };
        }

        /// <summary>
        /// This overload is more specific than the View overload, so for these controls the
        /// control's own WhenClick event is used instead of the raw Click.
        /// </summary>
        public static Action<Action> OnClick(this LabeledEditText view)
        {
            return action => { view.WhenClick += action; };
        }

        public static Action<Action> OnClick(this QuasiEditLabeledArrowButton view)
        {
            return action => { view.WhenClick += action; };
        }

        public static Action<Action> OnClick(this Button button)
        {
            return action => { button.Click += (_, __) => action.Invoke(); };
        }

        public static Action<Action> OnCheckedChange(this SwitchCompat button)
        {
            return action => { button.CheckedChange += (_, __) => action.Invoke(); };
        }

        /// <summary>
        /// Unlike OnCheckedChange, this passes the new checked state to the handler, taken from the
        /// event arguments.
        /// </summary>
        public static Action<Action<bool>> OnCheckedChangeValue(this SwitchCompat button)
        {
            return action =>
            {
                button.CheckedChange += (_, arg) => action.Invoke(arg.IsChecked);
            };
        }
        public static Action<Action> OnClick(this LeftLabeledTextView button)
        {
            return action =>
            {
                button.OnClickAction += action;
            };
        }

        public static Action<Action> OnClick(this LabeledTextView button)
        {
            return action =>
            {
                button.OnClickAction += action;
            };
        }

        public static Action<Action> OnClick(this ImageButton button)
        {
            return action => { button.Click += (_, __) => action.Invoke(); };
        }

        public static Action<Action> OnAfterLostFocus(this EditText editText)
        {
            return action =>
            {
                // The handler fires only when focus is lost. OnAfterFocusAppear below has the same
                // shape but the opposite condition.
                editText.FocusChange += (_, focusEventArgs) =>
                {
                    if (!focusEventArgs.HasFocus)
                        action.Invoke();
                };
            };
        }

        public static Action<Action> OnAfterFocusAppear(this EditText editText)
        {
            return action =>
            {
                editText.FocusChange += (_, focusEventArgs) =>
                {
                    if (focusEventArgs.HasFocus)
                        action.Invoke();
                };
            };
        }

        public static Action<Action> OnAfterLostFocus(this LabeledEditText editText)
        {
            return action => { editText.AfterLostFocus += action; };
        }

        public static Action<Action> OnAfterLostFocus(this LabeledDecimalEditText editText)
        {
            return action => { editText.AfterLostFocus += action; };
        }

        public static Action<Action> OnTextChange(this EditText editText)
        {
            return action => { editText.TextChanged += (_, __) => action.Invoke();};
        }

        public static Action<Action> OnSumChanged(this LabeledDecimalEditText editText)
        {
            return action => { editText.SumChanged+= action;};
        }

        public static Action<Action> OnTextChange(this LabeledEditText editText)
        {
            return action => { editText.OnTextChanged += action; };
        }

        public static Action<Action> OnTextChange(this LabeledNumberEditText editText)
        {
            return action => { editText.OnTextChanged += action; };
        }

        /// <summary>
        /// Shows the black clear button in the field; a tap on it clears the text and runs the
        /// action.
        /// </summary>
        public static Action<Action> OnBlackClearButtonClick(this EditText editText)
        {
            // The method group is returned as the subscriber, so the clear-button setup runs when
            // a binder supplies its action, not when this method is called.
            return editText.SetupBlackClearButtonWithAction;
        }

        public static Action<Action> OnBlueClearButtonClick(this EditText editText)
        {
            return editText.SetupBlueClearButtonWithAction;
        }

        public static Action<Action> OnComplete(this EditText editText)
        {
            return action =>
            {
                editText.EditorAction += (_, args) =>
                {
                    // Either a hardware Enter key event or the IME Done action counts as
                    // completion. Other IME actions such as Next or Send are ignored here.
                    if ((args.Event != null && args.Event.KeyCode == Keycode.Enter)
                        || args.ActionId == ImeAction.Done)
                    {
                        action.Invoke();
                    }
                };
            };
        }

        public static Action<Action> OnComplete(this SpecialTextInputLayout specialTextInputLayout)
        {
            return action =>
            {
                // The handler goes on the layout's inner EditText, so that EditText must already
                // exist when the subscriber is invoked.
                specialTextInputLayout.EditText.EditorAction += (_, args) =>
                {
                    if ((args.Event != null && args.Event.KeyCode == Keycode.Enter)
                        || args.ActionId == ImeAction.Done)
                    {
                        action.Invoke();
                    }
                };
            };
        }

        /// <summary>
        /// An editor-action listener object. Unlike the OnComplete handlers, it also accepts Send
        /// and Next.
        /// </summary>
        private class OnEditorActionListenerDoneAction : Java.Lang.Object, TextView.IOnEditorActionListener
        {
            private readonly Action action;

            public OnEditorActionListenerDoneAction(Action action)
            {
                this.action = action;
            }

            public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                switch (actionId)
                {
                    case ImeAction.Send:
                    case ImeAction.Next:
                    case ImeAction.Done:
                        action.Invoke();
                        // Returning true marks the editor action as consumed. The default branch
                        // returns false, which leaves the platform's own handling in place.
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
