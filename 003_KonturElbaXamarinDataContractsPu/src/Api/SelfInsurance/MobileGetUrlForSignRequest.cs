using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	/// <summary>
	/// Identifies the account and the selected items to sign.
	/// </summary>
	public class MobileGetUrlForSignRequest
	{
        /// <summary>
        /// Id расчетного счета.
        /// </summary>
        public Guid BankAccountId { get; set; }

        /// <summary>
        ///  Идентификаторы выбранных.
        /// </summary>
        public String[] Ids { get; set; }
	}
}
