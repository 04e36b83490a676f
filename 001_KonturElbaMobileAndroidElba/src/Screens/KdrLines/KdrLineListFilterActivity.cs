/*
 * Extends the shared list-filter screen for money lines. The base type chips are titled "Деньги"
 * ("Money") and hold incoming and write-off choices. A form-of-money chip block offers bank or
 * cash, and a bank account chip block offers a default chip, a select chip and an extra chip for
 * the chosen account. On a money-form chip tap, the chip's string is parsed as a Guid and passed
 * to Model.ChangeForm. The bank account chips call into the model to choose, clear or apply an
 * account. The initially checked chips are taken from the model's current choices.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class KdrLineListFilterActivity : BaseListFilterActivity<KdrLineListFilterViewModel, KdrLineListFilterData>
    {
        private ChipsBlock moneyFormBlock;
        private ChipsBlock bankAccountBlock;

        /// <summary>
        /// moneyFormBlock is made visible explicitly, while bankAccountBlock's visibility is left
        /// to the binding on Model.ShowBankAccount.
        /// </summary>
        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            typeBlock.SetTitle("Деньги");
            moneyFormBlock = FindViewById<ChipsBlock>(Resource.Id.money_form_chips);
            moneyFormBlock.SetVisibility(ViewStates.Visible);
            bankAccountBlock = FindViewById<ChipsBlock>(Resource.Id.bank_account_chips);
        }

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            // The clicked chip's value is turned into a string and parsed with Guid.Parse, which
            // throws FormatException if that string is not a Guid.
            binder.BindAction<Guid>
            (
                set => moneyFormBlock.OnItemClick += (object t) => { set(Guid.Parse(t.ToString())); },
                id => Model.ChangeForm(id)
            );
            BindBankAccountBlock(binder);
        }

        private void BindBankAccountBlock(ModelBinder binder)
        {
            binder.Bind(() => bankAccountBlock.IsVisibleExtraChip, () => Model.ShowChoosedBankAccountFilter.ToVisible());
            binder.Bind(() => bankAccountBlock.TextExtraChip, () => Model.BankAccountCaption);
            binder.Bind(() => bankAccountBlock.TextSelectChip, () => Model.TextSelectBankAccountButton);

            binder.BindAction(
               action => bankAccountBlock.OnClickSelectChip += action,
               () => Model.GoToChooseBankAccount());
            // The default chip passes null to ChangeBankAccount, meaning no chosen account.
            binder.BindAction(
                action => bankAccountBlock.OnClickDefaultChip += action,
                () => Model.ChangeBankAccount(null));
            // Each time the model raises BankAccountFilterAction, the extra chip is checked and
            // its click is bound to reapply Model.ChoosedBankAccount.
            Model.BankAccountFilterAction += () =>
            {
                bankAccountBlock.IsCheckedExtraChip = true;
                binder.BindAction(
                    action => bankAccountBlock.OnClickExtraChip += action,
                    () => Model.ChangeBankAccount(Model.ChoosedBankAccount));
            };
            binder.Bind(() => bankAccountBlock.Visibility, () => Model.ShowBankAccount.ToVisible());
        }

        protected override void OnResume()
        {
            base.OnResume();
            moneyFormBlock.SetCheckedOldChip();
            bankAccountBlock.SetCheckedOldChip();
        }

        /// <summary>
        /// The base views are set up first, then the money-form chips, then the bank account state.
        /// </summary>
        protected override void SettingFilterViews()
        {
            base.SettingFilterViews();
            SettingMoneyFormBlock();
            SettingBankAccountBlock();
        }

        /// <summary>
        /// Both type chips are added unchecked. One is checked only when the model's choice is not
        /// None, using the chip id that Model.GetId returns for that choice.
        /// </summary>
        protected override void SettingTypeBlock()
        {
            typeBlock.AddChip(CreateChip("Поступления", KdrLineIncomingFilterType.Incoming), false);
            typeBlock.AddChip(CreateChip("Списания", KdrLineIncomingFilterType.Writeoff), false);
            if (Model.ChoosedType != KdrLineIncomingFilterType.None)
            {
                typeBlock.SetCheckedChip(Model.GetId(Model.ChoosedType));
            }
        }

        /// <summary>
        /// When ChoosedMobileFormOfMoney is null, neither the bank chip nor the cash chip is
        /// checked.
        /// </summary>
        private void SettingMoneyFormBlock()
        {
            moneyFormBlock.AddChip(CreateChip("По банку", MobileFormOfMoney.ByBank), false);
            moneyFormBlock.AddChip(CreateChip("По кассе", MobileFormOfMoney.ByCash), false);
            if (Model.ChoosedMobileFormOfMoney.HasValue)
            {
                moneyFormBlock.SetCheckedChip(Model.GetId(Model.ChoosedMobileFormOfMoney));
            }
        }

        /// <summary>
        /// The extra chip starts checked only when a bank account is already chosen.
        /// </summary>
        private void SettingBankAccountBlock()
        {
            bankAccountBlock.IsCheckedExtraChip = Model.ChoosedBankAccount != null;
        }
    }
}
