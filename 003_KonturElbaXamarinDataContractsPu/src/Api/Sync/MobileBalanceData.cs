using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	/// <summary>
	/// Absolute balances in roubles, as opposed to the incremental MobileBalanceDelta.
	/// </summary>
	public class MobileBalanceData
	{
		/// <summary>
		/// Остаток на счетах, руб.
		/// </summary>
		public decimal BankBalance { get; set; }

		/// <summary>
		/// Остаток в кассе, руб.
		/// </summary>
		public decimal CashBalance { get; set; }
	}
}
