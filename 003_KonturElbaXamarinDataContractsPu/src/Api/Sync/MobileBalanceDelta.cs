using System;
using System.Collections.Generic;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	/// <summary>
	/// Balance changes since the last sync, which the client adds onto its stored balances. For
	/// example, a stored 1000 with a delta of -250 gives 750.
	/// </summary>
	public class MobileBalanceDelta
	{

		/// <summary>
		/// Дельта остатка в кассе.
		/// </summary>
		public decimal CashBalanceDelta { get; set; }

		/// <summary>
		/// Дельта остатка в разрезе банков.
		/// Ключ BankAccountAccessKey
		/// </summary>
		public Dictionary<Guid, decimal> BanksBalanceDelta { get; set; }

	}
}
