/*
 * Wraps a MobileBankInfo as an autocomplete item that displays the bank name. It can be built
 * straight from a bank-info contract or from a domain BankAccount, in which case only its BIK,
 * correspondent account and bank name are copied into a new MobileBankInfo.
 */
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class BankInfoForAutocomplete : IAutocompleteSourceItem<BankInfoForAutocomplete>
    {
        public MobileBankInfo BankInfo { get; }

        public BankInfoForAutocomplete(BankAccount bankAccount)
        {
            BankInfo = new MobileBankInfo
            {
                Bik = bankAccount.Bik,
                CorrAccount = bankAccount.CorrAccount,
                Name = bankAccount.BankName
            };
        }

        public BankInfoForAutocomplete(MobileBankInfo mobileBankInfo)
        {
            BankInfo = mobileBankInfo;
        }

        public string GetTextValue()
        {
            return BankInfo.Name;
        }

        /// <summary>
        /// Settable flag from the item interface. This class only stores it.
        /// </summary>
        public bool LastItem { get; set; }
    }
}
