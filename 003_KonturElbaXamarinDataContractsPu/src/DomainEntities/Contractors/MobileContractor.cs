namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
	/// <summary>
	/// Contractor record synced to the app; everything except the two flags is a string or array,
	/// so any of them can arrive null and the client has to tolerate a missing requisite.
	/// </summary>
	public class MobileContractor : MobileOrganizationEntity
	{
		/// <summary>
		/// Полное наименование
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// ИНН контрагента
		/// </summary>
		public string Inn { get; set; }

		/// <summary>
		/// КПП контрагента
		/// </summary>
		public string Kpp { get; set; }

		/// <summary>
		/// Юридический адрес
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// Почтовый адрес
		/// </summary>
		public string PostAddress { get; set; }

		/// <summary>
		/// Комментарии о контракторе
		/// </summary>
		public MobileContractorComment[] Comments { get; set; }

		/// <summary>
		/// ФИО/название контактного лица
		/// </summary>
		public MobileContractorContact[] Contacts { get; set; }

		/// <summary>
		/// Номер телефона
		/// </summary>
		public string Phone { get; set; }

		/// <summary>
		/// E-mail контрагента
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// E-mail получателя
		/// </summary>
		public string EmailRecipient { get; set; }

		/// <summary>
		/// ОКПО контрагента
		/// </summary>
		public string Okpo { get; set; }

		/// <summary>
		/// ОГРН контрагента
		/// </summary>
		public string Ogrn { get; set; }

		/// <summary>
		/// Паспортные данные контрагента
		/// </summary>
		public string PassportData { get; set; }

		/// <summary>
		/// Должность руководителя контрагента
		/// </summary>
		public string RepresentativePost { get; set; }

		/// <summary>
		/// ФИО руководителя контрагента (им. падеж)
		/// </summary>
		public string RepresentativeName { get; set; }

		/// <summary>
		/// ФИО руководителя контрагента (род. падеж)
		/// </summary>
		public string RepresentativeNameGenitive { get; set; }

		/// <summary>
		/// Полное наименование ФИО руководителя контрагента
		/// </summary>
		public string FioForSignature { get; set; }

		/// <summary>
		/// Краткое наименование контрагента
		/// </summary>
		public string ShortName { get; set; }

		/// <summary>
		/// Сайт(и) контрагента, перечисленные через пробел
		/// </summary>
		public string Site { get; set; }

		/// <summary>
		/// Фактический и почтовый адреса одинаковы
		/// </summary>
		public bool EqualAddresses { get; set; }

		/// <summary>
		/// Без закрывающих документов
		/// </summary>
		public bool WithoutClosingDocuments { get; set; }
	}
}
