using System.Diagnostics.CodeAnalysis;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
    /// <summary>
    /// Account number paired with its bank; BankInfo may be null, so readers must check it before
    /// use.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules",
			"SA1300:ElementMustBeginWithUpperCaseLetter",
			Justification = "Имена полей диктуются сервером.")]
	public class MobileAccountInfo
	{
		/// <summary>
		/// Расчетный счет
		/// </summary>
        public string Account { get; set; }

		/// <summary>
		/// Информация о банке для счета
		/// </summary>
		public MobileBankInfo BankInfo { get; set; }
	}
}
