/*
 * Shared keypad screen for a four-digit PIN. OnActivityCreate finds the ten digit buttons and the
 * four dots and applies the subclass's Config. Digits append to the private pinCode string, and
 * the bottom-right button erases or, on an empty code, raises the scanner action. After each
 * change, RedrawPinPoints fills one dot per digit and toggles the erase and scanner icons. A full
 * code goes to OnPinCodeEntered 100 ms later, and then the buffer is cleared. Subclasses supply
 * the callbacks and Config, and they trigger the shakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using PinCodeSettingsStore = Kontur.Elba.Mobile.Core.Infrastructure.PinCode.PinCodeSettingsStore;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    public abstract class PinCodeBaseActivity<TModel> : BaseElbaActivity<TModel>
        where TModel : ElbaViewModel
    {
        [SimpleContainer.Infection.Inject]
        protected readonly PinCodeSettingsStore pinCodeSettingsStore;

        protected Action<string> OnPinCodeEntered;
        protected Action OnResetPasswordButtonClick;
        protected Action OnScannerButtonClick;

        private View resetPasswordButton;
        private Drawable nonSelectedDrawable;
        private Drawable selectedDrawable;
        private Animation errorShakeAnimation;


        protected TextView TopTextView;

        private View bottomRightButton;
        private View scannerButtonImageView;
        private View topScannerImageView;
        private View deleteButtonImageView;

        protected Button SkipButton;

        private View topLogoBlock;

        private View pinsBlockView;

        /// <summary>
        /// Set in OnActivityCreate only below SDK 28, and only when the scanner is enabled, a
        /// fingerprint is available and touch ID is on; subclasses read it to change their prompt.
        /// </summary>
        protected bool ShouldShowTopFingerprintInfo = false;

        protected override bool ShowTopToolbarDivider => false;

        /// <summary>
        /// While true, AddNumber ignores digit presses, but erasing still works.
        /// </summary>
        protected bool EnteringComplete { get; set; }

        /// <summary>
        /// Holds the typed digits, at most four, and is reset to empty after a full code is
        /// delivered.
        /// </summary>
        private string pinCode = "";

        /// <summary>
        /// Dots are keyed by position 0 to 3 and buttons by the digit 0 to 9 they show, in the
        /// order FindViews adds them.
        /// </summary>
        private readonly Dictionary<int, View> pins = new Dictionary<int, View>();
        private readonly Dictionary<int, View> numberButtons = new Dictionary<int, View>();

        /// <summary>
        /// Read at creation and again on every redraw, so a subclass may return a new instance each
        /// time.
        /// </summary>
        protected abstract ConfigOptions Config { get; }

        protected class ConfigOptions
        {
            public bool ResetPasswordButtonVisibility;
            public bool TopLogoBlockVisibility;
            public bool ShowScannerButton;
        }

        protected void ShakeScreenOnError()
        {
            pinsBlockView.StartAnimation(errorShakeAnimation);
        }

        protected void ShakeTopTextScreenOnError()
        {
            TopTextView.StartAnimation(errorShakeAnimation);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.Activity_Pin_Code;
        }

        /// <summary>
        /// Handled stays false so the click still fires after the touch. Down grows the view to
        /// 110% and Up restores it, each over 300 ms.
        /// </summary>
        private void NumberButtonOnTouch(object sender, View.TouchEventArgs touchEventArgs)
        {
            touchEventArgs.Handled = false;
            if (touchEventArgs.Event.Action == MotionEventActions.Down)
            {
                UIHelpersAndroid.ResizeWithAnimation((View)sender, 1.1f, 300);
            }

            if (touchEventArgs.Event.Action == MotionEventActions.Up)
            {
                UIHelpersAndroid.ResizeWithAnimation((View)sender, 1f, 300);
            }
        }

        /// <summary>
        /// The reset callback runs only when the button's visibility is not Invisible.
        /// </summary>
        EventHandler ResetPassword()
        {
            return (sender, args) =>
            {
                if (resetPasswordButton.Visibility != ViewStates.Invisible)
                {
                    OnResetPasswordButtonClick();
                }
            };
        }

        /// <summary>
        /// Ids are listed in digit order, so dictionary key i is the button that will show digit i;
        /// dot ids likewise get keys 0 to 3.
        /// </summary>
        private void FindViews()
        {
            var index = 0;
            foreach (var buttonId in new []
            {
                Resource.Id.constraintLayoutStarted0,
                Resource.Id.constraintLayoutStarted1,
                Resource.Id.constraintLayoutStarted2,
                Resource.Id.constraintLayoutStarted3,
                Resource.Id.constraintLayoutStarted4,
                Resource.Id.constraintLayoutStarted5,
                Resource.Id.constraintLayoutStarted6,
                Resource.Id.constraintLayoutStarted7,
                Resource.Id.constraintLayoutStarted8,
                Resource.Id.constraintLayoutStarted9,
            })
            {
                var number = FindViewById(buttonId);
                numberButtons.Add(index, number);
                index++;
            }

            index = 0;
            foreach (var id in new[]
            {
                Resource.Id.pin1Image,
                Resource.Id.pin2Image,
                Resource.Id.pin3Image,
                Resource.Id.pin4Image,
            })
            {
                var pin = FindViewById(id);
                pins.Add(index, pin);
                index++;
            }

            bottomRightButton = FindViewById(Resource.Id.eraseButton);
            SkipButton = FindViewById<Button>(Resource.Id.skipStepButton);

            resetPasswordButton = FindViewById(Resource.Id.resetPasswordStart);
            topLogoBlock = FindViewById(Resource.Id.topLogoBlock);

            TopTextView = FindViewById<TextView>(Resource.Id.topText);
            pinsBlockView = FindViewById(Resource.Id.pinBlockView);
            deleteButtonImageView = FindViewById(Resource.Id.deleteButtonImageView);
            scannerButtonImageView = FindViewById(Resource.Id.scannerButtonImageView);
            topScannerImageView = FindViewById(Resource.Id.topFingerprintImageView);
        }

        /// <summary>
        /// On an empty code nothing is removed and only the redraw runs.
        /// </summary>
        private void DeleteNumber()
        {
            if (pinCode.Length > 0)
                pinCode = pinCode.Remove(pinCode.Length - 1);

            RedrawPinPoints();
        }

        /// <summary>
        /// Digits past the fourth are dropped. When the fourth digit arrives (say the code 1234 is
        /// complete), the code is captured and delivered after 100 ms only if pinCode still equals
        /// it, so an erase in that window cancels delivery.
        /// </summary>
        private void AddNumber(int number)
        {
            if (EnteringComplete)
                return;

            if (pinCode.Length < 4)
                pinCode += number;

            RedrawPinPoints();
            if (pinCode.Length == 4)
            {
                var enteredCode = pinCode;
                // The lambda runs on the UI thread 100 ms later, after the redraw above has filled
                // the fourth dot.
                resetPasswordButton.PostDelayed(() =>
                {
                    if (pinCode != enteredCode)
                        return;
                    OnPinCodeEntered(enteredCode);
                    pinCode = "";
                    RedrawPinPoints();
                }, 100);
            }
        }

        /// <summary>
        /// Dot i is filled when i is less than the length: with two digits typed, dots 0 and 1 are
        /// filled and dots 2 and 3 are empty.
        /// </summary>
        private void RedrawPinPoints()
        {
            var pinsSize = pinCode.Length;
            for (var i = 0; i < pins.Count; i++)
            {
                pins[i].SetDrawableToBackground(i < pinsSize ? selectedDrawable : nonSelectedDrawable);
            }

            // From SDK 28 the scanner icon shows only while nothing is typed. Below 28 its
            // visibility is left untouched, and the top fingerprint image is used instead.
            if ((int)Build.VERSION.SdkInt >= 28 && Config.ShowScannerButton && pinCodeService.IsFingerprintAvailable() &&
                pinCodeSettingsStore.IsTurnedOnTouchId())
            {
                scannerButtonImageView.Visibility = (pinsSize == 0).ToVisibleInvisibleMode();
            }

            // The erase icon shows once at least one digit is typed.
            deleteButtonImageView.Visibility = (pinsSize > 0).ToVisibleInvisibleMode();
        }

        /// <summary>
        /// FindViews must come first because every later step uses the view fields. The drawables
        /// must be loaded before the RedrawPinPoints call that uses them.
        /// </summary>
        protected override void OnActivityCreate()
        {
            FindViews();

            errorShakeAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_shake);

            topLogoBlock.Visibility = Config.TopLogoBlockVisibility.ToVisibleInvisibleMode();
            resetPasswordButton.Visibility = Config.ResetPasswordButtonVisibility.ToVisibleInvisibleMode();

            // Acts as erase while digits are typed, and as the scanner trigger when the code is
            // empty; a null scanner action is skipped.
            bottomRightButton.Click += (_, __) =>
            {
                if (pinCode.Length > 0)
                {
                    DeleteNumber();
                }
                else
                    OnScannerButtonClick?.Invoke();
            };
            resetPasswordButton.Click += ResetPassword();
            for (var i = 0; i <= 9; i++)
            {
                var numberButton = numberButtons[i];
                numberButton.FindViewById<TextView>(Resource.Id.digit).Text = i.ToString();
                // Copies the loop variable, because a for-loop variable is shared by all
                // iterations; without the copy, every handler would add 10.
                var number = i;
                numberButton.Click += (_, __) => AddNumber(number);
            }

            selectedDrawable = this.GetDrawableCrossplatform(Resource.Drawable.passwordSelected);
            nonSelectedDrawable = this.GetDrawableCrossplatform(Resource.Drawable.passwordSelectedNot);

            // Reset, bottom-right and all ten digit buttons get the same press-scale effect.
            foreach (var button in new[]{ resetPasswordButton, bottomRightButton}.Concat(numberButtons.Values))
            {
                button.Touch += NumberButtonOnTouch;
            }

            RedrawPinPoints();

            // This is the counterpart of the SDK 28 check in RedrawPinPoints. Below 28 the hint
            // moves to the top: the logo block's top margin is zeroed and the top fingerprint
            // image is shown.
            ShouldShowTopFingerprintInfo = (int)Build.VERSION.SdkInt < 28 && Config.ShowScannerButton && pinCodeService.IsFingerprintAvailable() &&
                pinCodeSettingsStore.IsTurnedOnTouchId();
            if (ShouldShowTopFingerprintInfo)
            {
                ((ViewGroup.MarginLayoutParams)topLogoBlock.LayoutParameters).TopMargin = 0;
                topScannerImageView.Visibility = ViewStates.Visible;
            }
        }
    }
}
