/*
 * Shows the account settings screen for SettingsViewModel. It covers notification switches, tariff
 * text, PIN and browser-login entries, background-loading mode, account deletion and several bonus
 * or special-offer blocks. OnActivityCreate and InitBonusBlock look up the views and load two lock
 * icons. Bind and BindBonus then tie view properties to model values and clicks to model commands.
 * Each resume re-runs the model's setup, and the bonus image follows the offer type bound to
 * BonusImageImageSource.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Android.Views.Animations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation |
                                                                               global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SettingsActivity : BaseElbaActivity<SettingsViewModel>
    {
        private LabeledArrowButton backgroundLoadingModeArrowButton;
        private TextView pushAuthBottomTextForUser;
        private LinearLayout notificationsSwitchesContainer;
        private Button turnOnNotificationsButton;
        private ErrorView errorView;
        private TextButtonWithImageAndArrow pincodeButton;
        private TextButtonWithImageAndArrow browserLoginButton;
        private SwitchCompat pushTaskAndReportsSwitch;
        private SwitchCompat pushPaymentImportedSwitch;
        private SpecialTextView tariffTextView;
        /// <summary>
        /// The two lock icons are loaded once in OnActivityCreate. The pincodeButton binding
        /// switches between them depending on PinCodeTurnedOn.
        /// </summary>
        private Drawable lockOpen;
        private Drawable lockLocked;
        private SwitchCompat pushSpecialOffersNotificationEnabledSwitch;
        private View setNewOrganizationBonusBlock;
        private Button setInnNewOrganizationBonusButton;
        private SpecialTextView tariffEndedTextView;
        private Button downloadNewIpBonusTermsButton;
        private SpecialTextView newIpBonusSettingsTitleTextView;
        private View registrationFromDemoBlock;
        private Button registrationFromDemoBlockButton;
        private View bonusBlock;
        private Button bonusPayButton;
        private Button bonusTermsButton;
        private SpecialTextView bonusTitleSpecialTextView;
        private SpecialTextView bonusDescriptionSpecialTextView;
        private ImageView bonusImage;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_settings;
        }

        protected override void OnResume()
        {
            // The model is reinitialised on every resume, not only at creation. The
            // account-deletion follow-up runs right after it, and both finish before base.OnResume
            // is called.
            Model.Init();
            Model.AfterDeleteAccountIfNeed();
            base.OnResume();
        }

        protected override void OnActivityCreate()
        {
            backgroundLoadingModeArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.background_loading_mode_arrow_button);
            pushAuthBottomTextForUser = FindViewById<TextView>(Resource.Id.pushAuthBottomTextForUser);
            notificationsSwitchesContainer = FindViewById<LinearLayout>(Resource.Id.notifications_switches_container);
            turnOnNotificationsButton = FindViewById<Button>(Resource.Id.turn_on_notifications_button);
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            pincodeButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.pincode_button);
            browserLoginButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.browser_login_button);
            tariffTextView = FindViewById<SpecialTextView>(Resource.Id.tariff_text_view);
            tariffEndedTextView = FindViewById<SpecialTextView>(Resource.Id.tariff_ended_text_view);
            // The tariff-ended text gets its HTML once here from NewOrganizationBonusHelper rather
            // than through a binding. Only its visibility and click are bound later in Bind.
            tariffEndedTextView.SetHtmlWithLinks(NewOrganizationBonusHelper.GetGoToTariffsHtml());
            pushTaskAndReportsSwitch = FindViewById<SwitchCompat>(Resource.Id.push_task_and_reports_switch);
            pushPaymentImportedSwitch = FindViewById<SwitchCompat>(Resource.Id.push_pay_switch);
            pushSpecialOffersNotificationEnabledSwitch = FindViewById<SwitchCompat>(Resource.Id.push_special_offers_switch);
            lockOpen = this.GetDrawableCrossplatform(Resource.Drawable.ic_unlocked_purple);
            lockLocked = this.GetDrawableCrossplatform(Resource.Drawable.ic_locked_loclet_purple);

            setNewOrganizationBonusBlock = FindViewById(Resource.Id.set_new_organization_bonus_block);
            setInnNewOrganizationBonusButton = FindViewById<Button>(Resource.Id.set_inn_new_organization_bonus_button);
            downloadNewIpBonusTermsButton = FindViewById<Button>(Resource.Id.download_new_ip_bonus_terms_button);
            newIpBonusSettingsTitleTextView = FindViewById<SpecialTextView>(Resource.Id.new_ip_bonus_settings_title_text_view);

            registrationFromDemoBlock = FindViewById(Resource.Id.registration_from_demo_block);
            registrationFromDemoBlockButton = FindViewById<Button>(Resource.Id.registration_from_demo_block_button);

            // The bonus views are looked up in a separate method. BindBonus dereferences these
            // fields, so they must be set by the time Bind runs.
            InitBonusBlock();
        }

        private void InitBonusBlock()
        {
            bonusBlock = FindViewById(Resource.Id.bonus_block);
            bonusPayButton = FindViewById<Button>(Resource.Id.bonus_pay_button);
            bonusTermsButton = FindViewById<Button>(Resource.Id.bonus_terms_button);
            bonusTitleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.bonus_title_special_text_view);
            bonusDescriptionSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.bonus_description_special_text_view);
            bonusImage = FindViewById<ImageView>(Resource.Id.bonus_image);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => pushAuthBottomTextForUser.Text, () => Model.PushAuthBottomTextForUser);
            binder.Bind(() => notificationsSwitchesContainer.Visibility, () => Model.ShowNotificationsSwitches.ToVisible());
            binder.Bind(() => turnOnNotificationsButton.Visibility, () => Model.ShowTurnOnNotificationsButton.ToVisible());
            binder.Bind(() => pushTaskAndReportsSwitch.Checked, () => Model.TaskAndReportStatusChangedNotificationsEnabled);
            binder.Bind(() => pushPaymentImportedSwitch.Checked, () => Model.PaymentNotificationsEnabled);
            binder.Bind(() => pushSpecialOffersNotificationEnabledSwitch.Checked, () => Model.SpecialOffersNotificationEnabled);
            binder.Bind(() => tariffTextView.Html, () => Model.Tariff);
            // The tariff text takes its HTML from Model.Tariff and is hidden through IsVisible
            // when ShowTariffsBlock is false.
            binder.Bind(() => tariffTextView.IsVisible, () => Model.ShowTariffsBlock);
            // Shows a closed lock when the PIN code is on and an open lock otherwise.
            binder.Bind(() => pincodeButton.LeftImageDrawable, () => Model.PinCodeTurnedOn ? lockLocked : lockOpen);
            binder.BindAction(turnOnNotificationsButton.OnClick(), Model.TurnOnPush);
            binder.BindAction(pincodeButton.OnClick(), Model.GoToPincodeSettings);
            
            binder.BindAction(browserLoginButton.OnClick(), Model.GoToBrowserSettings);
            // The delete-account button is not kept in a field; only its click is bound, to
            // DeleteAccount.
            binder.BindAction(FindViewById<Button>(Resource.Id.delete_account_button).OnClick(), Model.DeleteAccount);
            // The browser-login entry and, two lines below, the push-auth hint text are both
            // visible only when IsNotManager is true.
            binder.Bind(() => browserLoginButton.Visibility, () => Model.IsNotManager.ToVisible());
            
            binder.Bind(() => pushAuthBottomTextForUser.Visibility, () => Model.IsNotManager.ToVisible());

            binder.Bind(() => backgroundLoadingModeArrowButton.Text, () => Model.CurrentBackgroundUpdateModeTitle);
            // ChangeBackgroundLoadingMode is asynchronous, so the click handler is an async lambda
            // that awaits it. The button label follows CurrentBackgroundUpdateModeTitle.
            binder.BindAction(backgroundLoadingModeArrowButton.OnClick(), async () => await Model.ChangeBackgroundLoadingMode());

            #region Бонус самостоятельной регистрации

            // The self-registration bonus block appears only when ShowNewOrganizationSetInnBlock
            // is true. Its title text is assigned once from
            // NewOrganizationBonusHelper.SettingsTitle instead of being bound.
            binder.Bind(() => setNewOrganizationBonusBlock.Visibility, () => Model.ShowNewOrganizationSetInnBlock.ToVisible());
            binder.BindAction(setInnNewOrganizationBonusButton.OnClick(), Model.GoToRequisites); // Запуск страницы реквизитов
            // The tariffs link text is shown according to ShowGoToTariffsBlock, and a tap anywhere
            // on the view calls GetGoToTariffs.
            binder.Bind(() => tariffEndedTextView.Visibility, () => Model.ShowGoToTariffsBlock.ToVisible());
            binder.BindAction(tariffEndedTextView.OnClick(), Model.GetGoToTariffs);
            binder.Bind(() => downloadNewIpBonusTermsButton.Visibility, () => Model.ShowNewOrganizationTermsButton.ToVisibleInvisibleMode());  // ToVisibleInvisibleMode нужен,
                                                                                                                                              // т.к. если кнопка снизу скрыта, 
            newIpBonusSettingsTitleTextView.Text = NewOrganizationBonusHelper.SettingsTitle;                                                 // давайте ей отступ и она съезжает вниз
            binder.BindAction(downloadNewIpBonusTermsButton.OnClick(), Model.GoToNewOrganizationBonusTermsWeb); // Показ условий участия в бонусной акцию

            #endregion

            #region Бонус за регистрацию из демо

            binder.BindAction(registrationFromDemoBlockButton.OnClick(), Model.GoToRegistration);
            // The demo-registration block is shown according to ShowDemoRegistrationBlock. Its
            // button, bound just above, calls GoToRegistration.
            binder.Bind(() => registrationFromDemoBlock.Visibility, () => Model.ShowDemoRegistrationBlock.ToVisible());

            #endregion

            BindBonus(binder);

            // Each published error list replaces the error view's contents. Unlike SetFioActivity,
            // this screen does not scroll when errors arrive.
            Model.validation.updateErrorList += list =>
                                                {
                                                    errorView.Errors = list;
                                                };
        }

        /// <summary>
        /// Both the description text and its visibility follow BonusText. When
        /// StringHelpers.IsFilled(BonusText) is false, the description is hidden and the title is
        /// not bold. When it is true, the description shows and the title turns bold. The whole
        /// block's visibility follows ShowBonusBlock independently of these.
        /// </summary>
        private void BindBonus(ModelBinder binder)
        {
            binder.Bind(() => bonusBlock.Visibility, () => Model.ShowBonusBlock.ToVisible());
            binder.Bind(() => bonusDescriptionSpecialTextView.Text, () => Model.BonusText);
            binder.Bind(() => bonusDescriptionSpecialTextView.Visibility, () => StringHelpers.IsFilled(Model.BonusText).ToVisible());
            binder.Bind(() => bonusTitleSpecialTextView.Text, () => Model.BonusTitle);
            binder.Bind(() => bonusTitleSpecialTextView.FontBold, () => StringHelpers.IsFilled(Model.BonusText));
            binder.Bind(() => bonusPayButton.Text, () => Model.BonusButtonText);
            // The binding targets this activity's own BonusImageImageSource property, so each new
            // BonusOfferType passes through that property's setter.
            binder.Bind(() => BonusImageImageSource, () => Model.BonusOfferType);
            binder.BindAction(bonusPayButton.OnClick(), Model.GoToBonus);
            binder.BindAction(bonusTermsButton.OnClick(), Model.GoToBonusTerms);
        }

        /// <summary>
        /// Backing field for BonusImageImageSource, which gives the binder a readable and settable
        /// target on the activity.
        /// </summary>
        private MobileSpecialOfferAppearanceType bonusImageSource;
        public MobileSpecialOfferAppearanceType BonusImageImageSource
        {
            get { return bonusImageSource; }
            set
            {
                bonusImageSource = value;

                // SelfSignUp selects ic_bonus_condition_self_signup, and any other offer type
                // falls back to ic_bonus_condition. The image is reset on every assignment, even
                // when the value has not changed.
                bonusImage.SetImageResource(value == MobileSpecialOfferAppearanceType.SelfSignUp
                                                ? Resource.Drawable.ic_bonus_condition_self_signup
                                                : Resource.Drawable.ic_bonus_condition);
            }
        }
    }
}
