namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

	/// <summary>
	/// Income and expense totals for a period.
	/// </summary>
	public class MobilePaymentTotal
	{
		/// <summary>
		/// Сумма доходов
		/// </summary>
		public decimal Income { get; set; }

		/// <summary>
		/// Сумма расходов
		/// </summary>
        public decimal Expense { get; set; }
	}
}
