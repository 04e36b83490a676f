/*
 * Two list activities built on the shared bill/payment relation base. BillRelationsActivity adds a
 * create-money action, reachable from the list footer or from a button shown when the list is
 * empty. PaymentRelationsActivity adds nothing beyond the base with its own view model.
 */
using System.Linq.Expressions;

using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using SimpleContainer.Infection;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using ModelBindingActionResult = Kontur.Elba.Mobile.Core.ModelBinding.ActionResults.IActionResult;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.PaymentBillRelations
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, HardwareAccelerated = true)]
    public class BillRelationsActivity : BasePaymentBillRelationListActivity<BillRelationsViewModel>
    {
        private Button createMoneyWhenNoItemsButton;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            // Looked up after the base creation step and before Bind, which uses it.
            createMoneyWhenNoItemsButton = FindViewById<Button>(Resource.Id.createMoneyWhenNoItems);
        }

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            // One flag, IsShowCreateMoneyButton, drives both the footer and the empty-state
            // button. Both click routes call Model.CreateMoney.
            binder.Bind(() => adapter.IsShowFooter, () => Model.IsShowCreateMoneyButton);
            binder.Bind(() => createMoneyWhenNoItemsButton.Visibility, () => Model.IsShowCreateMoneyButton.ToVisible());
            binder.Bind(() => createMoneyWhenNoItemsButton.Text, () => Model.TextForCreatingButton);
            // Adds the handler with +=, so any footer handler already set stays attached.
            binder.BindAction(action => adapter.OnClickFooter += action, () => Model.CreateMoney());
            binder.BindAction(createMoneyWhenNoItemsButton.OnClick(), () => Model.CreateMoney());
        }
    }

    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, HardwareAccelerated = true)]
    public class PaymentRelationsActivity : BasePaymentBillRelationListActivity<PaymentRelationsViewModel>
    {

    }
}
