/*
 * Shows the PIN-code settings screen. OnActivityCreate looks up three switches and a button from
 * the layout, and Bind ties them to PinSettingsViewModel through a ModelBinder. Property bindings
 * keep the switch states in line with the model, and also the visibility of the timeout switch and
 * the change-PIN button. Action bindings forward switch and click events to model methods. Bind
 * dereferences the view fields, so it needs OnActivityCreate to have filled them first.
 */
using Android.App;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation |
                                                                               global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PinSettingsActivity : BaseElbaActivity<PinSettingsViewModel>
    {        
        private WithoutNotifySwitchCompat pincodeTurnedOnSwitch;
        private SwitchCompat dontBlockFiveMinutesSwitch;
        private ElbaSwitchCompat fingerprintSwitch;
        private View changePincodeButton;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_pin_settings;
        }

        protected override void OnActivityCreate()
        {
            pincodeTurnedOnSwitch = FindViewById<WithoutNotifySwitchCompat>(Resource.Id.pincode_turned_on_switch);
            dontBlockFiveMinutesSwitch = FindViewById<SwitchCompat>(Resource.Id.dont_block_five_minutes_switch);
            fingerprintSwitch = FindViewById<ElbaSwitchCompat>(Resource.Id.fingerprint_switch);
            changePincodeButton = FindViewById(Resource.Id.change_pincode_button);
        }
        
        public override void Bind(ModelBinder binder)
        {
            // Hands the binder's ScatterOnUiThread to the model so the model can trigger a refresh
            // of the bound view on its own. It is assigned before any binding is set up.
            Model.ReloadView = binder.ScatterOnUiThread;

            // The PIN switch binds its state through WithoutNotifyChecked on
            // WithoutNotifySwitchCompat. Its checked-change event is wired separately below to
            // SetOrDisablePinCodeMode.
            binder.Bind(() => pincodeTurnedOnSwitch.WithoutNotifyChecked, () => Model.PinCodeTurnedOn);
            binder.Bind(() => dontBlockFiveMinutesSwitch.Checked, () => Model.PinCodeTimeoutTurnedOn);

            // The timeout switch and the change-PIN button are both visible only while
            // PinCodeTurnedOn is true, converted through ToVisible.
            binder.Bind(() => dontBlockFiveMinutesSwitch.Visibility, () => Model.PinCodeTurnedOn.ToVisible());
            binder.Bind(() => changePincodeButton.Visibility, () => Model.PinCodeTurnedOn.ToVisible());

            binder.BindAction(changePincodeButton.OnClick(), Model.ChangePinCodeMode);
            binder.BindAction(pincodeTurnedOnSwitch.OnCheckedChange(), Model.SetOrDisablePinCodeMode);
            
            // The fingerprint switch passes its new checked value to FingerprintSwitchClick, and
            // its Checked state is bound back from TouchIdTurnedOn.
            binder.BindAction(fingerprintSwitch.OnCheckedChangeValue(), (bool isChecked) => Model.FingerprintSwitchClick(isChecked));
            binder.Bind(() => fingerprintSwitch.Checked, ()=>Model.TouchIdTurnedOn);
        }
    }
}
