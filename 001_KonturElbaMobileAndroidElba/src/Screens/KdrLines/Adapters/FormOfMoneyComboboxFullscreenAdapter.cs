/*
 * Fullscreen combobox list of forms of money, whose captions depend on the legal form passed in
 * once through the constructor. FilterItems returns the original items whatever the search text,
 * so the list never narrows.
 */
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class FormOfMoneyComboboxFullscreenAdapter : SimpleFullscreenComboboxListAdapter<MobileFormOfMoney>
    {
        private readonly MobileLegalFormType legalForm;

        public FormOfMoneyComboboxFullscreenAdapter(MobileLegalFormType legalForm, LayoutInflater layoutInflater, ComboboxDataWrap<MobileFormOfMoney>[] items)
            : base(layoutInflater, items)
        {
            this.legalForm = legalForm;
        }

        protected override ComboboxDataWrap<MobileFormOfMoney>[] FilterItems(string text, ComboboxDataWrap<MobileFormOfMoney>[] originalItems)
        {
            return originalItems;
        }

        protected override string GetText(ComboboxDataWrap<MobileFormOfMoney> data)
        {
            // Cashless always reads "По банку". Every other value reads "Наличные" for a natural
            // person and "По кассе" for any other legal form.
            if (data.Data == MobileFormOfMoney.Cashless)
                return "По банку";
            return legalForm != MobileLegalFormType.NaturalPerson ? "По кассе" : "Наличные";
        }
    }
}
