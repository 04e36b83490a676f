using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    /// <summary>
    /// Display wrapper for one bank account in a list.
    /// </summary>
    public class BankAccountViewData
    {
        public BankAccount BankAccount { get; set; }
        /// <summary>
        /// Controls whether the account's currency is shown in the list row.
        /// </summary>
        public bool ShowCurrency { get; set; }
        public string TransitAccountNumber { get; set; }
        ///<summary>
        ///<para>При выборе аккаунта указывает на то, что он выбран</para>
        /// </summary>
        public bool Selected { get; set; }
        ///<summary>
        ///<para>При выборе аккаунта указывает на то, что под ним находится ссылка, при нажатии на которую мы переходим на другую View.</para>
        /// </summary>
        public bool Clickable { get; set; }
    }
}
