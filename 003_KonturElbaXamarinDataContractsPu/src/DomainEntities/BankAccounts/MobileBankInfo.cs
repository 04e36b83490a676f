using System.Diagnostics.CodeAnalysis;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
	/// <summary>
	/// Bank requisites attached to an account; every field except NotInReference is a string and
	/// may be null.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.NamingRules",
			"SA1300:ElementMustBeginWithUpperCaseLetter",
			Justification = "Имена полей диктуются сервером.")]
	public class MobileBankInfo
	{
		/// <summary>
		///БИК банка
		/// </summary>
		public string Bik { get; set; }

		/// <summary>
		/// Наименование банка
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Город
		/// </summary>
		public string City { get; set; }

		/// <summary>
		/// Тип населенного пункта 0 - город, 1 - поселок
		/// </summary>
		public string CityType { get; set; }

		/// <summary>
		/// Корсчет банка
		/// </summary>
		public string CorrAccount { get; set; }

		/// <summary>
		/// Банк, отсутствующий в справочнике
		/// </summary>
		public bool NotInReference { get; set; }
	}
}
