/*
 * Builds and shows an alert from chained setters that store their settings in fields and return
 * the same instance. Show and ShowAsync first require that alert data was set, then fill in
 * default buttons. On iOS with menu mode on, the alert goes out as a one-item menu made through
 * IDialogs; otherwise it goes to IAlert. Showing changes the builder's own fields (added buttons,
 * a cleared title), and nothing resets them afterwards, so a second Show sees those changes.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class AlertBuilder
    {
        private readonly IAlert alert;
        private readonly IDialogs dialogs;
        private readonly ICurrentPlatformDetector currentPlatformDetector;

        public AlertBuilder(IAlert alert, IDialogs dialogs, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.alert = alert;
            this.dialogs = dialogs;
            this.currentPlatformDetector = currentPlatformDetector;
        }

        private AlertData alertData;
        private ButtonForAlert mainAlertButton;
        private ButtonForAlert secondButton;
        private bool mainButtonIsDestructive;
        private bool hideButtonIsDestructive;
        private ButtonForAlert hideAlertButton;

        private bool asMenuWhenIos = false;
        private bool boldOnMainButtonOnIos = false;
        private bool removeTitleIfIos = false;
        private bool HideCancelButton = false;
        private Func<IActionResult> onDissmissAction;

        /// <summary>
        /// The detector is asked again on every read; nothing caches the platform.
        /// </summary>
        private MobilePlatform CurrentPlatform => currentPlatformDetector.GetPlatform();

        public AlertBuilder SetIosLeftAlignedMiniText(bool value)
        {
            IosLeftAlignedMiniText = value;
            return this;
        }

        public AlertBuilder SetTitle(string title)
        {
            // Either SetTitle or SetMessage may come first, because each creates the AlertData on
            // first use and keeps what the other already wrote.
            if (alertData == null)
                alertData = new AlertData();
            alertData.Title = title;
            return this;
        }

        public AlertBuilder SetMessage(string message)
        {
            if (alertData == null)
                alertData = new AlertData();
            alertData.Message = message;
            return this;
        }

        public AlertBuilder SetData(string title, string message)
        {
            // This replaces the whole data object, so a title or message set earlier is dropped.
            alertData = new AlertData(title, message);
            return this;
        }

        public AlertBuilder SetData(AlertData data)
        {
            // The passed object is kept as is, so a later SetTitle, SetMessage or iOS title
            // removal writes into the caller's AlertData.
            alertData = data;
            return this;
        }

        /// <summary>
        /// Both flags are read only when the platform is iOS, and removeTitleIfIos takes effect
        /// only in menu mode.
        /// </summary>
        public AlertBuilder AsMenuWhenIos(bool value = true, bool removeTitleIfIos = false)
        {
            this.asMenuWhenIos = value;
            this.removeTitleIfIos = removeTitleIfIos;
            return this;
        }

        public AlertBuilder SetBoldOnMainButtonOnIos(bool value)
        {
            this.boldOnMainButtonOnIos = value;
            return this;
        }

        /// <summary>
        /// The default text equals OkText, so CreateOkMainButtonIfNeed adds no Cancel button when
        /// this overload is the only button set.
        /// </summary>
        public AlertBuilder SetMainButton(Action onClick, bool isDestructive = false)
            => SetMainButton(new ButtonForAlert("ОК", onClick), isDestructive);

        /// <summary>
        /// isCancel and asHideButton give the main button the one mark it can carry besides its
        /// place, as isDestructive does: red on Android, the destructive style in an iOS menu.
        /// </summary>
        public AlertBuilder SetMainButton(ButtonForAlert button, bool isDestructive = false, bool isCancel = false, bool asHideButton = false)
        {
            mainAlertButton = button;
            mainButtonIsDestructive = isDestructive || isCancel || asHideButton;
            return this;
        }

        public AlertBuilder SetSecondButton(ButtonForAlert button)
        {
            secondButton = button;
            return this;
        }
        
        public AlertBuilder SetOnDissmissAction(Func<IActionResult> onDissmissAction)
        {
            this.onDissmissAction = onDissmissAction;
            return this;
        }

        /// <summary>
        /// asMainButton sets the button in the main place instead.
        /// </summary>
        public AlertBuilder SetHideButton(ButtonForAlert button, bool isDestructive = false, bool asMainButton = false)
        {
            // In this branch the hide button fields stay untouched and keep any earlier value.
            if (asMainButton)
                return SetMainButton(button, isDestructive);
            hideAlertButton = button;
            hideButtonIsDestructive = isDestructive;
            return this;
        }

        public AlertBuilder SetHideButton(string text)
            => SetHideButton(new ButtonForAlert(text), false);
        

        public AlertBuilder SetHideCancelButton(bool hideCancelButton)
        {
            this.HideCancelButton = hideCancelButton;
            return this;
        }

        public void Show()
        {
            EnsureDataSet();
            CreateOkMainButtonIfNeed();
            // Menu mode needs both an iOS platform and asMenuWhenIos; on Android the flag is
            // ignored and a normal alert is shown.
            if (CurrentPlatform == MobilePlatform.Ios  && asMenuWhenIos)
            {
                ShowAsMenu();
                return;
            }

            ShowAsAlert();
        }

        private void ShowAsAlert()
        {
            alert.Show(alertData, mainAlertButton, mainButtonIsDestructive, hideButtonIsDestructive, hideAlertButton, onDissmissAction, boldOnMainButtonOnIos, secondButton);
        }

        private void ShowAsMenu()
        {
            ConvertToMenuBuilder()
                .Show();
        }

        public Task<IActionResult> ShowAsync()
        {
            EnsureDataSet();
            CreateOkMainButtonIfNeed();
            if (CurrentPlatform == MobilePlatform.Ios && asMenuWhenIos)
                return ShowAsyncAsMenu();
            return ShowAsyncAsAlert();
        }

        private Task<IActionResult> ShowAsyncAsAlert()
        {
            return alert.ShowAsync(alertData, mainAlertButton, mainButtonIsDestructive, hideButtonIsDestructive, hideAlertButton, onDissmissAction, IosLeftAlignedMiniText, boldOnMainButtonOnIos, secondButton);
        }

        private Task<IActionResult> ShowAsyncAsMenu()
        {
            return ConvertToMenuBuilder().ShowAsync();
        }

        private MenuBuilder ConvertToMenuBuilder()
        {
            // The null is written into the AlertData object itself, so it stays cleared for any
            // later show.
            if (CurrentPlatform == MobilePlatform.Ios && removeTitleIfIos)
                alertData.Title = null;
            // The menu is cancelable and holds only the main button; the second button, the hide
            // button and the dismiss action are not passed to it.
            return
                dialogs.NewMenu()
                    .SetTitle(alertData.Title)
                    .SetCancelable(true)
                    .AddButton(CreateMainMenuItem());
        }

        private MenuItem CreateMainMenuItem()
        {
            var title = this.mainAlertButton.Text;
            // When the button has both handlers, AsyncOnClick wins; the destructive flag becomes
            // the menu item's style.
            var item = this.mainAlertButton.AsyncOnClick != null
                ? new MenuItem(title, this.mainAlertButton.AsyncOnClick, this.mainButtonIsDestructive)
                : new MenuItem(title, this.mainAlertButton.OnClick, this.mainButtonIsDestructive);
            return item;
        }

        private const string OkText = "ОК";
        private const string CancelText = "Отменить";

        private void EnsureDataSet()
        {
            // Throws OperationCanceledException when neither SetTitle, SetMessage nor SetData ran.
            if (alertData == null)
                throw new OperationCanceledException("You should set alert data before showing");
        }

        /// <summary>
        /// Fills in missing buttons and leaves them alone when both are set. With none set, a plain
        /// "ОК" main button is made. With only a hide button, that button moves to the main place
        /// and loses the destructive mark. With only a main button whose text is not "ОК", a
        /// "Отменить" hide button is added, unless SetHideCancelButton(true) was called. Example: a
        /// main button "Удалить" alone yields "Удалить" plus "Отменить".
        /// </summary>
        private void CreateOkMainButtonIfNeed()
        {
            var isDataSetted = mainAlertButton != null && hideAlertButton != null;
            if (isDataSetted)
                return;
            switch (mainAlertButton, hideAlertButton)
            {
                case (null, null):
                    mainAlertButton = new ButtonForAlert(OkText);
                    mainButtonIsDestructive = false;
                    break;
                case (null, _):
                    mainAlertButton = hideAlertButton;
                    hideAlertButton = null;
                    mainButtonIsDestructive = false;
                    break;
                // The check compares text, so any main button labelled exactly "ОК" stays alone.
                case (_, null) when mainAlertButton.Text != OkText && !HideCancelButton:
                    hideAlertButton = new ButtonForAlert(CancelText);
                    break;
            }
        }
        private bool IosLeftAlignedMiniText = false;
    }
}
