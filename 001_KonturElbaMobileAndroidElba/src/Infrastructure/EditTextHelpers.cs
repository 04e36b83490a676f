/*
 * Adds a clear button to an EditText: a text watcher shows a black or blue clear icon at the right
 * edge whenever the text is nonempty, and a touch listener treats a release over the right
 * compound padding as a tap on that icon. Both listeners wrap .NET delegates in Java objects so
 * Android can call them.
 */
using System;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public static class EditTextHelpers
    {
        public static void SetupBlackClearButtonWithAction(this EditText editText, Action onClearListener)
        {
            editText.SetupClearButtonWithAction(onClearListener);
        }

        public static void SetupBlueClearButtonWithAction(this EditText editText, Action onClearListener)
        {
            editText.SetupClearButtonWithAction(onClearListener, true);
        }

        private static void SetupClearButtonWithAction(this EditText editText, Action onClearListener, bool isBlueClearButton = false)
        {
            // The icon is only updated after a text change, so text already present when this is
            // called shows no icon until it is edited.
            editText.AddTextChangedListener(new AfterTextChangedListener(text =>
            {
                // Zero as a drawable resource id removes the right-hand drawable.
                var drawable = text.IsEmpty()
                    ? 0
                    : isBlueClearButton
                        ? Resource.Drawable.ic_clear_blue
                        : Resource.Drawable.ic_clear_black;

                editText.SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawable, 0);
            }));

            // SetOnTouchListener replaces any touch listener set earlier on this view.
            editText.SetOnTouchListener(new TouchListener((v, e) =>
            {
                // Only the release counts; other events return false so the view's default touch
                // handling still runs.
                if (e.Action != MotionEventActions.Up)
                    return false;

                if (e.RawX >= editText.Right - editText.CompoundPaddingRight)
                {
                    // The action is called and the event consumed; the text itself is not cleared
                    // here.
                    onClearListener?.Invoke();
                    return true;
                }

                return false;
            }));
        }

        private class TouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private readonly Func<View, MotionEvent, bool> onTouchListener;

            public TouchListener(Func<View, MotionEvent, bool> onTouchListener)
            {
                this.onTouchListener = onTouchListener;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                return onTouchListener?.Invoke(v, e) ?? false;
            }
        }

        private class AfterTextChangedListener : Java.Lang.Object, ITextWatcher
        {
            private readonly Action<string> afterTextChangedListener;

            public AfterTextChangedListener(Action<string> afterTextChangedListener)
            {
                this.afterTextChangedListener = afterTextChangedListener;
            }

            public void AfterTextChanged(IEditable s)
            {
                afterTextChangedListener?.Invoke(s.ToString());
            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
            }
        }
    }
}
