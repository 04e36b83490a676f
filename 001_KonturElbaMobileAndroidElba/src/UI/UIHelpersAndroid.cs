/*
 * Static Android UI helpers: search-match highlighting in plain and money text views, fade and
 * scale animations, status bar and keyboard handling, colour and drawable lookups through the
 * support-library compat classes, and an animated money counter. Most methods stand alone. The
 * shared state is the four reusable AlphaAnimation instances and the timestamp guarded by
 * lockObject, which CashMachineEffect uses to drop all but the latest request. Money highlighting
 * normalises the displayed text and finds the match in that normalised string. It then maps
 * indexes back to the displayed text by counting the space characters that were removed before the
 * match.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.BottomNavigation;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Content.Res;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V4.Widget;
using Android.Support.Transitions;
using Android.Support.V7.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang.Reflect;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public static class UIHelpersAndroid
    {
        /// <summary>
        /// One animation instance per kind is shared by every view that fades: 500 ms for the
        /// normal pair and 250 ms for the fast pair.
        /// </summary>
        private static readonly AlphaAnimation fadeInAnimation = new AlphaAnimation(0f, 1f) { Duration = 500 };
        private static readonly AlphaAnimation fadeOutAnimation = new AlphaAnimation(1f, 0f) { Duration = 500 };
        private static readonly AlphaAnimation fastFadeInAnimation = new AlphaAnimation(0f, 1f) { Duration = 250 };
        private static readonly AlphaAnimation fastFadeOutAnimation = new AlphaAnimation(1f, 0f) { Duration = 250 };
        /// <summary>
        /// Time of the most recent CashMachineEffect call; a pending call that later sees a newer
        /// value gives up. It is written under lockObject but read without it.
        /// </summary>
        private static DateTime lastMomentOfTextChange;
        private static readonly object lockObject = new object();
        
        // 450 рассчитана визуально по ощущениям как наиболее тормозящий анимацию до состояния, когда человек устал ждать.
        private const int DURATION_ANIMATION = 450;

        // пауза между обновлениями - визуально достаточно 5ти миллисекунд.
        private const int PAUSE_BEFORE_UPDATE = 5;


        /// <summary>
        /// In multiselect mode both the unselected and selected tab text are blue. Otherwise
        /// unselected text uses the light-theme primary text colour and selected text the
        /// dark-theme one. Nothing changes when context is null.
        /// </summary>
        public static void SetTabTextColors(Context context, TabLayout tabLayout, bool inMultiselectMode)
        {
            if (context != null)
                tabLayout.SetTabTextColors(
                    inMultiselectMode
                        ? new Color(ContextCompat.GetColor(context, Resource.Color.blue_main))
                        : new Color(ContextCompat.GetColor(context,
                            Resource.Color.theme_primary_text_default_material_light)),
                    inMultiselectMode
                        ? new Color(ContextCompat.GetColor(context, Resource.Color.blue_main))
                        : new Color(ContextCompat.GetColor(context,
                            Resource.Color.theme_primary_text_default_material_dark)));
        }

        public static void SetDifferentSingleLines(this Button button, string text, string textShort)
        {
            if (button.Layout == null)
                button.ViewTreeObserver.AddOnPreDrawListener(new SetDifferentSingleLinesListener(button, () => SetSize(button ,text, textShort)));

            // Declared as null first so the lambda can refer to itself when unsubscribing.
            EventHandler onGlobalLayout = null;
            onGlobalLayout = (sender, e) =>
            {
                if (button.Layout != null)
                {
                    button.ViewTreeObserver.GlobalLayout -= onGlobalLayout;
                    SetSize(button, text, textShort);
                }
            };
            button.ViewTreeObserver.GlobalLayout += onGlobalLayout;

            SetSize(button, text, textShort);
        }

        private class SetDifferentSingleLinesListener : Java.Lang.Object , ViewTreeObserver.IOnPreDrawListener
        {
            private readonly Button button;
            private readonly Action action;

            public SetDifferentSingleLinesListener(Button button, Action action)
            {
                this.button = button;
                this.action = action;
            }
            /// <summary>
            /// Returning true lets the current draw go ahead; the listener stays registered until a
            /// pass finds a Layout.
            /// </summary>
            public bool OnPreDraw()
            {
                if (button.Layout != null)
                {
                    action();
                    button.ViewTreeObserver.RemoveOnPreDrawListener(this);
                }
                return true;
            }
        }
        /// <summary>
        /// The full text is set first so the ellipsis count of the first line is measured for it.
        /// Without a Layout the short text is shown as the fallback.
        /// </summary>
        private static void SetSize(Button button, string text, string textShort)
        {
            button.Text = text;
            if (button.Layout != null)
            {
                var ellipsisCount = button.Layout.GetEllipsisCount(0);
                button.Text = ellipsisCount > 0 ? textShort : text;
            }
            else
            {
                button.Text = textShort;
            }
        }

        /// <summary>
        /// ToContractor maps to pink, FromContractor to green, and any other value to the
        /// light-theme primary text colour.
        /// </summary>
        public static Color GetReconciliationSumColor(ContractorReconciliationInitialSumType type, Context context)
        {
            switch (type)
            {
                case ContractorReconciliationInitialSumType.ToContractor:
                    return GetColorObjectCrossplatform(context, Resource.Color.pink);
                case ContractorReconciliationInitialSumType.FromContractor:
                    return GetColorObjectCrossplatform(context, Resource.Color.green);
                default:
                    return GetColorObjectCrossplatform(context, Resource.Color.theme_primary_text_default_material_light);
            }
        }

        /// <summary>
        /// Each non-blank term adds yellow background spans to one shared SpannableString, created
        /// from the current formatted text on the first hit, so spans from earlier terms are kept.
        /// The search copy is lower-cased, has ordinary, no-break and thin spaces removed, and has
        /// ё folded to е. The view text is reassigned only when a SpannableString was created.
        /// </summary>
        public static void SetHighlighedText(this MoneyTextView textView, IEnumerable<string> textsForHighlight)
        {
            SpannableString newText = null;
            foreach (var tempText in textsForHighlight)
            {
                if (!StringHelpers.IsNotFilled(StringHelpers.TrimSafe(tempText)))
                {
                    var textForSearch = textView.TextFormatted.ToString().ToLowerInvariant().Replace(" ", "")
                        .Replace("\u00A0", "")
                        .Replace("\u2009", "")
                        .Replace("ё", "е");
                    newText = HighlightMainSum(textView, textForSearch, tempText, newText);
                    newText = HighlightCopecks(textView, textForSearch, tempText, newText);
                }
            }
            if (newText != null)
                textView.TextFormatted = newText;
        }

        /// <summary>
        /// Searches for the term only from the first separator onward: a dot, or failing that a
        /// comma, and only when it is not at index 0. Beforehand, dots in the term become commas
        /// and one leading comma is dropped. Example: search text "1234,56" and term "56" give a
        /// separator at 4; "56" is found at 1 in ",56", so the index is 5.
        /// </summary>
        private static SpannableString HighlightCopecks(MoneyTextView textView, string textForSearch, string textForHighlight, SpannableString newText)
        {
            int copecksOccurrenceIndex = -1;
            textForHighlight = StringHelpers.EmptyIfNull(textForHighlight).Replace(".", ",");
            if (StringHelpers.IsFilled(textForHighlight) && textForHighlight[0] == ',')
            {
                textForHighlight = textForHighlight.Substring(1, textForHighlight.Length - 1);
            }
            var commaOccurrenceIndex = textForSearch.IndexOf(".");
            if (commaOccurrenceIndex < 0)
                commaOccurrenceIndex = textForSearch.IndexOf(",");
            if (commaOccurrenceIndex > 0)
            {
                copecksOccurrenceIndex =
                    textForSearch.Substring(commaOccurrenceIndex, textForSearch.Length - commaOccurrenceIndex)
                        .IndexOf(textForHighlight);
                if (copecksOccurrenceIndex >= 0)
                    copecksOccurrenceIndex = copecksOccurrenceIndex + commaOccurrenceIndex;
            }
            if (copecksOccurrenceIndex != -1)
            {
                var length = textForHighlight.Length;
                // When the match lies past index 2 and directly follows the separator, the start
                // moves back one and the length grows by one so the separator is highlighted too.
                // In the example above, index 5 becomes 4 and length 2 becomes 3.
                if (copecksOccurrenceIndex > 2)
                {
                    if (textForSearch[copecksOccurrenceIndex - 1] == '.' ||
                        textForSearch[copecksOccurrenceIndex - 1] == ',')
                    {
                        copecksOccurrenceIndex = copecksOccurrenceIndex - 1;
                        length = length + 1;
                    }
                }
                // Indexes refer to the space-stripped search text, so the spaces in the displayed
                // text before that index are added back to get span positions. Example: displayed
                // "1 234,56" has one space in its first four characters, so the span runs from 5
                // to 8 and covers ",56".
                string temp = textView.Text.Substring(0, copecksOccurrenceIndex);
                int countOfSpaces = temp.Count(x => x == ' ' || x == '\u00A0' || x == '\u2009');
                if (newText == null)
                    newText = new SpannableString(textView.TextFormatted);
                newText.SetSpan(new BackgroundColorSpan(Color.Yellow), copecksOccurrenceIndex + countOfSpaces,
                    copecksOccurrenceIndex + length + countOfSpaces, SpanTypes.ExclusiveExclusive);
            }
            return newText;
        }

        /// <summary>
        /// Looks up the term, with dots turned into commas, in the normalised text. The length is
        /// replaced by the result of StringHelpers.SearchSpaces over the displayed text, and the
        /// start is shifted by the spaces before it. A SpannableString is created for any match,
        /// but a span is added only when the match starts at index 0.
        /// </summary>
        private static SpannableString HighlightMainSum(MoneyTextView textView, string textForSearch, string textForHighlight, SpannableString newText)
        {
            textForHighlight = textForHighlight.Replace(".", ",");
            int occurenceIndex = textForSearch.IndexOf(textForHighlight);
            if (occurenceIndex < 0)
                occurenceIndex = textForSearch.IndexOf(textForHighlight);
            if (occurenceIndex >= 0)
            {
                var length = textForHighlight.Length;
                length = StringHelpers.SearchSpaces(textView.Text, textForHighlight, length, 0);
                string temp = textView.Text.Substring(0, occurenceIndex);
                int countOfSpaces = temp.Count(x => x == ' ' || x == '\u00A0' || x == '\u2009');
                if (newText == null)
                    newText = new SpannableString(textView.TextFormatted);
                if (occurenceIndex == 0)
                {
                    newText.SetSpan(
                        new BackgroundColorSpan(Color.Yellow), occurenceIndex + countOfSpaces,
                        occurenceIndex + length + countOfSpaces, SpanTypes.ExclusiveExclusive);
                }
            }

            return newText;
        }

        /// <summary>
        /// Marks every occurrence that StringHelpers.IndexOfAll finds in the lower-cased text with
        /// ё folded to е. Spaces are not stripped here, so indexes map straight onto the displayed
        /// text and each span is exactly as long as the term.
        /// </summary>
        public static void SetHighlighedText(this TextView textView, IEnumerable<string> textsForHighlight)
        {
            SpannableString newText = null;
            foreach (var tempText in textsForHighlight)
            {
                if (!StringHelpers.IsNotFilled(StringHelpers.TrimSafe(tempText)))
                {
                    IEnumerable<int> list = StringHelpers.IndexOfAll(
                        textView.Text.ToLowerInvariant().Replace("ё", "е"), tempText);
                    foreach (int occurenceIndex in list)
                    {
                        if (occurenceIndex >= 0)
                        {
                            if (newText == null)
                                newText = new SpannableString(textView.TextFormatted);
                            newText.SetSpan(
                                new BackgroundColorSpan(Color.Yellow), occurenceIndex,
                                occurenceIndex + tempText.Length, SpanTypes.ExclusiveExclusive);
                        }
                    }
                }
            }

            if (newText != null)
                textView.TextFormatted = newText;
        }

        /// <summary>
        /// Visibility becomes Gone at once and the shared 500 ms fade-out is then started on the
        /// view.
        /// </summary>
        public static void FadeOut(this View view)
        {
            view.Visibility = ViewStates.Gone;
            view.StartAnimation(fadeOutAnimation);
        }

        /// <summary>
        /// The view is made Visible before the shared 500 ms fade-in starts.
        /// </summary>
        public static void FadeIn(this View view)
        {
            view.Visibility = ViewStates.Visible;
            view.StartAnimation(fadeInAnimation);
        }

        /// <summary>
        /// Same as FadeOut but with the shared 250 ms animation.
        /// </summary>
        public static void FadeOutFast(this View view)
        {
            view.Visibility = ViewStates.Gone;
            view.StartAnimation(fastFadeOutAnimation);
        }

        /// <summary>
        /// Same as FadeIn but with the shared 250 ms animation.
        /// </summary>
        public static void FadeInFast(this View view)
        {
            view.Visibility = ViewStates.Visible;
            view.StartAnimation(fastFadeInAnimation);
        }

        /// <summary>
        /// SetStatusBarColor exists only from API 21, so on older versions the call is skipped.
        /// </summary>
        public static void SetStatusBarColorCrossplatform(this Window windows, Color color)
        {
            if ((int)Build.VERSION.SdkInt >= 21)
                windows.SetStatusBarColor(color);
        }

        /// <summary>
        /// From API 19 the window may draw under the system bars. On devices that report no
        /// permanent menu key, bottomControl grows by the system navigation_bar_height dimension
        /// when that resource exists. Each call adds the height again.
        /// </summary>
        public static void SetTransparentStatusBar(Window window, View bottomControl)
        {
            if ((int)Build.VERSION.SdkInt >= 19)
            {
                window.SetFlags(WindowManagerFlags.LayoutNoLimits, WindowManagerFlags.LayoutNoLimits);

                if (!ViewConfiguration.Get(global::Android.App.Application.Context).HasPermanentMenuKey)
                {
                    int id = Resources.System.GetIdentifier("navigation_bar_height", "dimen", "android");
                    if (id > 0)
                        ((ViewGroup.MarginLayoutParams)bottomControl.LayoutParameters).Height +=
                            Resources.System.GetDimensionPixelSize(id);
                }
            }
        }

        /// <summary>
        /// Thin wrappers over ContextCompat and ResourcesCompat; the color and drawable arguments
        /// are resource ids, not colour values.
        /// </summary>
        public static ColorDrawable GetColorDrawableCrossplatform(this Context context, int color)
        {
            return new ColorDrawable(new Color(GetColorCrossplatform(context, color)));
        }

        public static Drawable GetDrawableCrossplatform(this Resources resource, int drawable, Resources.Theme theme)
        {
            return ResourcesCompat.GetDrawable(resource, drawable, theme);
        }

        public static Drawable GetDrawableCrossplatform(this Context context, int drawable)
        {
            return ContextCompat.GetDrawable(context, drawable);
        }

        public static Color GetColorObjectCrossplatform(this Context context, int color)
        {
            return new Color(ContextCompat.GetColor(context, color));
        }

        public static int GetColorCrossplatform(this Context context, int color)
        {
            return ContextCompat.GetColor(context, color);
        }

        /// <summary>
        /// The refresh spinner cycles through a single colour, the app's red resource.
        /// </summary>
        public static void SetLoaderColors(this SwipeRefreshLayout swipeRefreshLayout, Context context)
        {
            swipeRefreshLayout.SetColorSchemeColors(
                GetColorCrossplatform(context, Resource.Color.red));
        }

        public static void ChangeFabColor(this FloatingActionButton fab, ColorStateList colorStateList)
        {
            DrawableCompat.SetTintList(DrawableCompat.Wrap(fab.Background), colorStateList);
        }

        /// <summary>
        /// Uses the activity held by ActivityKeeper and returns when none is held. The decor view's
        /// window token is passed, so no focused view is needed.
        /// </summary>
        public static void HideKeyboard()
        {
            AppCompatActivity activity = ActivityKeeper.Instance.Activity;
            if (activity == null)
                return;

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// ToggleSoftInput toggles, so calling this while the keyboard is already open can hide it.
        /// </summary>
        public static void ShowKeyboard()
        {
            AppCompatActivity activity = ActivityKeeper.Instance.Activity;
            if (activity == null)
                return;

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);
        }

        public static void ShowToast(this Activity activity, string text)
        {
            Toast.MakeText(activity, text, ToastLength.Long).Show();
        }

        /// <summary>
        /// Forces labels on every item by setting the labelled visibility mode and rebuilding the
        /// menu view. Below API 29 it stops there. From 29 on it reads the private TransitionSet
        /// field by reflection and removes Fade transitions; any exception there is swallowed, and
        /// the labelled mode stays applied.
        /// </summary>
        public static void TurnOffShifting(this BottomNavigationView bottomNavigationView)
        {
            var menuView = (BottomNavigationMenuView)bottomNavigationView.GetChildAt(0);

            menuView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
            menuView.BuildMenuView();


            if ((int)Build.VERSION.SdkInt < 29)
                return;


            // Не работает с API 29 (появление задержки при анимации переключения должно появиться).
            // https://code.google.com/archive/p/android/issues/225818
            //https://issuetracker.google.com/issues/141723952#comment6
            try
            {
                Field fieldAnimator = Java.Lang.Class.FromType(typeof(BottomNavigationMenuView)).GetDeclaredField("set");
                fieldAnimator.Accessible = true;
                var animation = (TransitionSet)fieldAnimator.Get(menuView);

                for (int i = 0; i < animation.TransitionCount; i++)
                {
                    if (animation.GetTransitionAt(i) is Fade transition)
                        animation.RemoveTransition(transition);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Animates scaleX and scaleY together from their current values to size (1 is natural
        /// size) over the given duration. The properties are named by string, so ObjectAnimator
        /// finds the setters by name.
        /// </summary>
        public static void ResizeWithAnimation(View view, float size, int durationInMilliseconds)
        {
            ObjectAnimator scaleXAnimator = ObjectAnimator.OfFloat(view, "scaleX", size).SetDuration(durationInMilliseconds);
            ObjectAnimator scaleYAnimator = ObjectAnimator.OfFloat(view, "scaleY", size).SetDuration(durationInMilliseconds);

            AnimatorSet animatorSet = new AnimatorSet();
            animatorSet.Play(scaleXAnimator).With(scaleYAnimator);
            animatorSet.Start();
        }

        /// <summary>
        /// Rounds to the nearest pixel by adding 0.5 before truncating; without a context the
        /// system display density is used. Example: 15 dp at density 1.5 is 22.5 + 0.5, giving 23.
        /// </summary>
        public static int ConvertDpToPixels(this int dpSize, Context context = null)
        {
            float scale = context == null ? Resources.System.DisplayMetrics.Density :
                context.Resources.DisplayMetrics.Density;
            return (int)((dpSize * scale) + 0.5f);
        }

        /// <summary>
        /// Views below API 16 lack the Background setter, so the older SetBackgroundDrawable call
        /// is used there.
        /// </summary>
        public static void SetDrawableToBackground(this View view, Drawable background)
        {
            if ((int)Build.VERSION.SdkInt < 16)
                view.SetBackgroundDrawable(background);
            else
                view.Background = background;
        }

        public static void AddClickRippleAnimation(this View view, Context context)
        {
            // сохранение текущих отступов, чтобы не затирались.
            var paddingStart = view.PaddingLeft;
            var paddingTop = view.PaddingTop;
            var paddingEnd = view.PaddingRight;
            var paddingBottom = view.PaddingBottom;

            int[] attrsId = new int[] { global::Android.Resource.Attribute.SelectableItemBackground/*selectableItemBackground*/ };
            // The attribute is resolved against the application context's theme. GetResourceId
            // returns 0 when it is missing, and the TypedArray is recycled once read.
            var attrs = context.ApplicationContext.ObtainStyledAttributes(attrsId);
            var resId = attrs.GetResourceId(0, 0);
            view.SetBackgroundResource(resId);
            attrs.Recycle();

            view.SetPadding(paddingStart, paddingTop, paddingEnd, paddingBottom);
        }

        /// <summary>
        /// Debounces and animates a money value. Each call records its start time and, after 500
        /// ms, returns at once if a newer call arrived, so only the last of a burst animates. The
        /// surviving call steps from the old value towards amountMoney in ninetieths of the
        /// difference, pausing 5 ms between steps, then reports the exact target. Because of
        /// ConfigureAwait(false), somethingMethod can run off the UI thread.
        /// </summary>
        public static async Task<Core.ModelBinding.ActionResults.IActionResult> CashMachineEffect(Action<decimal> somethingMethod,
            decimal amountMoney, decimal oldValueAmountMoney)
        {
            var pressTime = DateTimeHelpers.Now;
            lock (lockObject)
            {
                lastMomentOfTextChange = pressTime;
            }
            await Task.Delay(500).ConfigureAwait(false);
            if (lastMomentOfTextChange > pressTime)
            return new Core.UI.ActionResults.NoActionResult();

            // Example: from 100 to 190 the difference is 90, so each step adds 1 and 90 steps
            // reach 190. When both values are equal the loop is skipped and only the final call
            // runs.
            decimal dif = amountMoney - oldValueAmountMoney;

            // чтобы добегать до нужного значения. Сделала 90, эмпирически.
            decimal addend = dif / 90;

            decimal absoluteDif = Math.Abs(dif);

            while (absoluteDif > 0)
            {
                oldValueAmountMoney = oldValueAmountMoney + addend;
                somethingMethod(oldValueAmountMoney);

                absoluteDif = absoluteDif - Math.Abs(addend);
                await Task.Delay(PAUSE_BEFORE_UPDATE).ConfigureAwait(false);
            }

            // The final call sets the exact target, covering any rounding left by the stepped
            // additions.
            somethingMethod(amountMoney);
            return new Core.UI.ActionResults.NoActionResult();
        }
    }
}
