using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
    /// <summary>
    /// A bank account owned by a contractor rather than the organization; ContractorId links it
    /// back to a MobileContractor.
    /// </summary>
    public class MobileContractorBankAccount : MobileBankAccount
    {
        /// <summary>
	    /// ID контрагента к которому приязан счет
	    /// </summary>
	    public Guid ContractorId { get; set; }
    }
}
