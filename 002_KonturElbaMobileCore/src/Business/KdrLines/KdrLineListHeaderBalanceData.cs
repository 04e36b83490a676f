/*
 * Plain data for the list header: cash and bank balances, turnovers, and the Usn tax amount with
 * its update date as text. It has no logic of its own.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListHeaderBalanceData
    {
        public decimal CashBalance { get; set; }
        public decimal UsnTax { get; set; }
        public bool ShowCashBalance { get; set; }
        public CurrencyBalance[] BanksBalances { get; set; }
        public CurrencyTurnover[] Turnovers { get; set; }
        public string UsnDateUpdate { get; set; }
    }
}
