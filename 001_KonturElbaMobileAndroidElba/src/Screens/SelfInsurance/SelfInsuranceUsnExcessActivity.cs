/*
 * Edits a USN excess amount. A decimal input is bound to Model.Excess, an HTML subtitle opens an
 * article when tapped, and a reset button appears only when the model allows it. Saving is started
 * from the OK item in the options menu: Bind registers the model's Save through the onSaveClicked
 * delegate, and OnOptionsItemSelected invokes it. The views used in Bind are looked up in
 * OnActivityCreate.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SelfInsuranceUsnExcessActivity : BaseElbaActivity<SelfInsuranceUsnExcessViewModel>
    {
        private Button resetExcessButton;
        private LabeledDecimalEditText usnExcessInput;
        private SpecialTextView usnExcessSubtitle;
        /// <summary>
        /// Null until Bind adds the save handler, so an OK tap before binding does nothing because
        /// the call at the OK item is null-conditional.
        /// </summary>
        private Action onSaveClicked;
        
        public override void Bind(ModelBinder binder)
        {
            // The input's Sum follows Model.Excess, so resetting the value in the model also
            // updates the field.
            binder.Bind(() => usnExcessInput.Sum, () => Model.Excess);
            binder.Bind(() => usnExcessSubtitle.Html, () => Model.ExcessSubtitleText);
            binder.Bind(() => resetExcessButton.Visibility, () => Model.ShowResetButton.ToVisible());

            binder.BindAction(resetExcessButton.OnClick(), Model.ResetExcessValue);

            // The binder receives a subscribe function instead of a view event. Using += adds the
            // save handler to any handler already in the delegate rather than replacing it.
            binder.BindAction(a => onSaveClicked += a, () => Model.Save());
            binder.BindAction(usnExcessSubtitle.OnClick(), Model.GoToArticle);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.OkCancelMenu, menu);
            // Returning true makes the OK/cancel menu visible.
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the OK item is handled here. Any other item, including the menu's cancel item,
            // goes to the base handler.
            if (item.ItemId == Resource.Id.OkMenuItem)
            {
                onSaveClicked?.Invoke();
                // Returning true marks the tap as consumed, so the base handler does not also
                // process it.
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.SelfInsuranceUsnExcessLayout;
        }

        protected override void OnActivityCreate()
        {
            resetExcessButton = FindViewById<Button>(Resource.Id.SelfInsuranceResetExcessButton);
            usnExcessInput = FindViewById<LabeledDecimalEditText>(Resource.Id.SelfInsuranceUsnExcessInput);
            usnExcessSubtitle = FindViewById<SpecialTextView>(Resource.Id.UsnExcessSubtitle);
        }
    }
}
