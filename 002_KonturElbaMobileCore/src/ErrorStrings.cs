/*
 * Holds user-facing Russian error and notice texts as compile-time constants, so the same wording
 * appears wherever a condition is reported. Because they are const, each value is copied into the
 * using code at compile time, so callers in other assemblies keep the old text until they are
 * rebuilt.
 */
namespace Kontur.Elba.Mobile.Core
{
	public static class ErrorStrings
	{
		public const string DocumentNotFound = "Документ не найден";
		/// <summary>
		/// This text says the bill's sum is below its linked incoming money. The next says a
		/// document's sum is below the outgoing money being linked to it.
		/// </summary>
		public const string SumOfBillLessThanConnectedMoney = "Сумма счёта меньше, чем сумма связанных с ним поступлений";
		public const string SumOfDocumentLessThanConnectedMoney = "Сумма документа меньше, чем сумма связываемых с ним списаний";
		/// <summary>
		/// This text and the next warn that the contractor was changed while incoming, or outgoing,
		/// money is still linked to the document.
		/// </summary>
		public const string ChangeContractorHasIncomingMoney = "Вы сменили контрагента, но с этим документом есть связанные поступления.";
		public const string ChangeContractorHasOutcomingMoney = "Вы сменили контрагента, но с этим документом есть связанные списания";
		public const string FirstLoadFailed = "Что-то пошло не так. Попробуйте позже или напишите нам об ошибке.";
		public const string CantFindOrganizationByInnInFocus = "По данному ИНН организации не найдено. Пожалуйста, заполните реквизиты вручную.";
		public const string ApiDomainException = "Сервер не смог обработать запрос. Попробуйте позже или напишите нам об ошибке.";
		public const string WebException = "Ошибка связи с сервером!";
		/// <summary>
		/// The limit of 5 appears in both the name and the text, which asks the user to register to
		/// create more bills. Changing the limit means editing both.
		/// </summary>
		public const string CantCreateMoreThan5Bills = "Зарегистрируйтесь, чтобы создать более 5 счетов";
		public const string HaveNotEmailAccountsInPhone = "У вас нет ни одного почтового аккаунта, поэтому вы не можете отправлять почту";
		/// <summary>
		/// A title followed by three lost-connection messages: return when online, changes are kept
		/// in the app until data is refreshed, and try opening the task later.
		/// </summary>
		public const string NoInternetTitle = "Нет соединения с интернетом";
		public const string NoInternetOpenUrlMessage = "Вернитесь к просмотру, когда интернет появится";
		public const string NoInternetMessage = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных";
		public const string NoInternetForOpeningTaskMessage = "Попробуйте открыть задачу позже";
		/// <summary>
		/// This text and the next say that currency accounts and integrated accounts can be edited
		/// only in the web version.
		/// </summary>
		public const string YouShallNotTouchCurrencyBankAccount = "Валютные счета можно редактировать только в веб-версии Эльбы";
		public const string YouShallNotTouchIntegratedBankAccount = "Интегрированные счета можно редактировать только в веб-версии Эльбы";
		/// <summary>
		/// Each ...HasBeenDeletedOnServer text says its entity was deleted on the server, as do
		/// ContactNotFound and LetterNotFound below.
		/// </summary>
		public const string DocumentHasBeenDeletedOnServer = "Документ был удалён на сервере";
		public const string KdrLineHasBeenDeletedOnServer = "Деньги были удалены на сервере";
		public const string BankAccountHasBeenDeletedOnServer = "Банковский счёт был удалён на сервере";
		public const string ContractorHasBeenDeletedOnServer = "Контрагент был удален на сервере";
		public const string PlannedPaymentHasBeenDeletedOnServer = "Платёжка была удалена на сервере";
		public const string FeatureNotAvailable = "Возможность станет доступна в одной из следующих версий";
		public const string CantSendWarehouseDocument = "Документ этого типа отправить не можешь ты";
		/// <summary>
		/// Says the contractor has too many links to delete here and points the user to the web
		/// version.
		/// </summary>
		public const string CantDeleteContractor = "У вас многое связано с этим контрагентом. Чтобы удалить его, перейдите в веб-версию Эльбы.";
		public const string WrongInn = "ИНН указан неверно, исправьте его";
		public const string ContactNotFound = "Контакт был удалён на сервере";
		public const string LetterNotFound = "Письмо было удалено на сервере";
		/// <summary>
		/// A title and text pair for a failed attachment download. The text asks the user to check
		/// the connection and contact support if the download still fails.
		/// </summary>
		public const string LetterCantDownloadAttachmentTitle = "Не получилось скачать вложение";
		public const string LetterCantDownloadAttachmentText = "Проверьте подключение к интернету. Если интернет работает, но вложение не скачивается, напишите в поддержку";
	}
}
