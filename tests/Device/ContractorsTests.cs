using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Contractors and reconciliation acts, each from the program's start through the runner, against
    /// what the backend stand-in holds: contractors saved earlier, the registry and the bank directory.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ContractorsTests
    {
        /// <summary>
        /// Created once per run and reused by every test. Contractors are saved under an
        /// organization id, so each test's organization gets its own rows with these ids, and
        /// Find(organizationId, id) reaches them.
        /// </summary>
        private static readonly Guid Romashka = Guid.NewGuid(), Lyutik = Guid.NewGuid(), Petrov = Guid.NewGuid();

        /// <summary>
        /// Three contractors are listed; the search finds one by a part of its name and one by its INN; the
        /// group filter leaves the two suppliers.
        /// </summary>
        [Fact]
        public void ContractorsAreSearchedByNameAndInnAndFilteredByGroup()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                // Listing, searching and filtering need no payments or documents.
                AddAccountWithContractors(device.Server, "j19@test.ru", withLinks: false);

                var screen = OpenContractors(device, "j19@test.ru");
                // All three seeded contractors are listed before any search.
                Shows("RecyclerView RecyclerView (3 items)", screen);

                device.Do("menu search");
                // A lower-case fragment is expected to find ООО Лютик, so the search ignores case
                // and matches inside the name.
                device.Do("type search лют");
                screen = device.Do("wait");
                Shows("RecyclerView RecyclerView (1 items)\n    #0 - LinearLayout\n      contractorName TextView \"ООО Лютик\"", screen);
                // Typing replaces the query. The twelve-digit INN belongs only to the seeded
                // entrepreneur, so one row remains.
                device.Do("type search 667012345670");
                screen = device.Do("wait");
                Shows("RecyclerView RecyclerView (1 items)\n    #0 - LinearLayout\n      contractorName TextView \"ИП Петров П. П.\"", screen);

                // Closing the search brings back the full list before the group filter opens.
                device.Do("back");
                Shows("\"Поставщики\"", device.Do("tap Группы"));
                // Index 3 of the group list is expected to be Поставщики, as the filter caption
                // below confirms.
                screen = device.Do("item listViewMain 3");

                Shows("filterTextView TextView \"Группа: Поставщики\"", screen);
                // Ромашка and the entrepreneur are the two suppliers. Лютик is a buyer and drops
                // out.
                Shows("RecyclerView RecyclerView (2 items)", screen);
                Shows("\"ООО Ромашка\"", screen);
                Shows("\"ИП Петров П. П.\"", screen);
            }
        }

        /// <summary>
        /// An INN the registry does not know is not found; a known one fills the editor and saves; a contractor
        /// added by hand goes through the INN's length and checksum, then its edit through the KPP an entrepreneur
        /// must not have; its INN cannot be added twice.
        /// </summary>
        [Fact]
        public void ContractorsAreAddedFromTheRegistryAndByHandAndEdited()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                // Starts with no contractors, so the registry lookup and the duplicate checks meet
                // only what this test adds.
                var organizationId = AddAccountWithContractors(server, "j20@test.ru", withLinks: false, withContractors: false);
                // Only this INN is in the registry. The first INN typed below is not, so it is
                // expected to be reported as not found.
                server.AddToRegistry(new RegistryOrganization
                {
                    Inn = "7707083893", Kpp = "773601001", Ogrn = "1027700132195", FullName = "Публичное акционерное общество «Сбербанк России»",
                    ShortName = "ПАО Сбербанк", Address = "117312, г. Москва, ул. Вавилова, д. 19", BossPost = "Президент",
                    BossSurname = "Греф", BossName = "Герман", BossPatronymic = "Оскарович"
                });
                OpenContractors(device, "j20@test.ru");

                device.Do("tap FloatActionButton");
                device.Do("type inn_edit_text 6670123457");
                Shows("\"Мы не нашли контрагента\"", device.Do("tap save_button"));
                // Closes the not-found dialog and stays on the INN entry, so the next INN can be
                // typed.
                device.Do("dialog positive");
                device.Do("type inn_edit_text 7707083893");
                var screen = device.Do("tap save_button");
                // A registry hit opens the editor filled from the registry record: the full name,
                // the KPP and the head's full name.
                Shows("Screen: EditContractorActivity \"Новый контрагент\"", screen);
                Shows("- SpecialEditText \"Публичное акционерное общество «Сбербанк России»\"", screen);
                Shows("- NumberEditText \"773601001\"", screen);
                Shows("- SpecialEditText \"Греф Герман Оскарович\"", screen);
                // The new card is titled with the registry's short name.
                Shows("Screen: DetailContractorActivity \"ПАО Сбербанк\"", device.Do("menu save"));
                device.Do("back");

                device.Do("tap FloatActionButton");
                device.Do("tap create_manually_button");
                device.Do("type nameLabeledEditText ИП Петров Пётр Петрович");
                // Five digits fail the length rule, which accepts only 10 or 12 digits.
                device.Do("type innLabeledEditText 12345");
                Shows("\"ИНН должен состоять из 10 или 12 цифр\"", device.Do("menu save"));
                // Twelve digits, but the last digit differs from the valid INN typed next, so the
                // checksum message is expected.
                device.Do("type innLabeledEditText 667012345671");
                Shows("\"ИНН указан неверно, исправьте его\"", device.Do("menu save"));
                device.Do("type innLabeledEditText 667012345670");
                Shows("Screen: DetailContractorActivity \"ИП Петров Пётр Петрович\"", device.Do("menu save"));

                device.Do("menu editContractorButton");
                // A twelve-digit INN marks an entrepreneur, so any KPP is refused.
                device.Do("type kppLabeledEditText 667001001");
                Shows("\"Указан ИНН физического лица из 12 цифр, поэтому КПП не должен быть заполнен\"", device.Do("menu save"));
                // Typing with no text clears the field, so the next save passes.
                device.Do("type kppLabeledEditText");
                device.Do("type addressLabeledEditText г. Екатеринбург, ул. Ленина, д. 1");
                Shows("\"г. Екатеринбург, ул. Ленина, д. 1\"", device.Do("menu save"));
                // The list now holds the contractor added by hand and the one from the registry.
                Shows("RecyclerView RecyclerView (2 items)", device.Do("back"));

                device.Do("tap FloatActionButton");
                // An INN already saved is refused on the INN entry itself, before any editor
                // opens.
                device.Do("type inn_edit_text 667012345670");
                Shows("\"Контрагент с таким ИНН уже есть в Эльбе\"", device.Do("tap save_button"));

                // Waits, then checks that both contractors reached the backend along with the
                // edited address.
                device.Do("wait");
                lock (server.State)
                {
                    var saved = server.State.Entities.Contractors.All(organizationId).ToArray();
                    // Sorting first keeps the check independent of the order in which the backend
                    // returns rows.
                    Assert.Equal(new[] { "667012345670", "7707083893" }, saved.Select(x => x.Inn).OrderBy(x => x));
                    Assert.Equal("г. Екатеринбург, ул. Ленина, д. 1", saved.Single(x => x.Inn == "667012345670").Address);
                }
            }
        }

        /// <summary>
        /// An entrepreneur added by hand, with no KPP, cannot be added by hand a second time with the same INN.
        /// </summary>
        [Fact]
        public void EntrepreneursInnTypedByHandTwiceIsRefused()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                // Starts without contractors, so the only INN in play is the one typed here.
                var organizationId = AddAccountWithContractors(server, "j20-twice@test.ru", withLinks: false, withContractors: false);
                OpenContractors(device, "j20-twice@test.ru");
                device.Do("tap FloatActionButton");
                device.Do("tap create_manually_button");
                device.Do("type nameLabeledEditText ИП Кузнецова Ольга Игоревна");
                device.Do("type innLabeledEditText 540612345667");
                Shows("Screen: DetailContractorActivity \"ИП Кузнецова Ольга Игоревна\"", device.Do("menu save"));
                device.Do("back");

                device.Do("tap FloatActionButton");
                device.Do("tap create_manually_button");
                device.Do("type nameLabeledEditText ИП Кузнецова О. И.");
                // Same INN under another name, so the refusal cannot depend on the name.
                device.Do("type innLabeledEditText 540612345667");
                var screen = device.Do("menu save");
                // The refusal keeps the editor open instead of opening a card.
                Shows("Screen: EditContractorActivity \"Новый контрагент\"", screen);
                Shows("\"Контрагент с таким ИНН уже есть в Эльбе\"", screen);

                device.Do("wait");
                // Only the first entrepreneur reached the backend.
                lock (server.State)
                    Assert.Single(server.State.Entities.Contractors.All(organizationId));
            }
        }

        /// <summary>
        /// The card of a contractor with a document and money gets a contact (after a wrong e-mail) and a
        /// comment, goes into a new group (after a taken name), opens its documents; its registry check is refused
        /// while unpaid and links to the registry once paid; it cannot be deleted, the contractor without links can.
        /// </summary>
        [Fact]
        public void ContractorCardKeepsContactsCommentsGroupChecksTheRegistryAndDeletes()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                // With links, Ромашка has a payment and an act, and these block its deletion
                // later.
                var organizationId = AddAccountWithContractors(server, "j21@test.ru", withLinks: true);
                OpenContractors(device, "j21@test.ru");
                // Index 2 opens Ромашка: the registry link checked later ends in its INN. Лютик,
                // deleted at the end, sits at index 1.
                device.Do("item RecyclerView 2");

                device.Do("tap contractor_add_contact_button");
                device.Do("type nameLabeledEditText Иванов Иван");
                device.Do("type emailLabeledEditText ivanov@romashka");
                // The address without a part after a dot is rejected, and the full address below
                // is accepted.
                Shows("Проверьте, что ввели почту правильно", device.Do("menu menuSave"));
                device.Do("type emailLabeledEditText ivanov@romashka.ru");
                var screen = device.Do("menu menuSave");
                Shows("ContractorContactListItemMail TextView \"ivanov@romashka.ru\"", screen);
                // Reopens the saved contact and edits it to add a phone.
                device.Do("item contractor_contacts_list 0");
                device.Do("menu menuEdit");
                device.Do("type phoneLabeledEditText +7 900 000-00-00");
                device.Do("menu menuSave");
                Shows("ContractorContactListItemPhone TextView \"+7 900 000-00-00\"", device.Do("back"));

                device.Do("tap contractor_group_textview");
                device.Do("tap StaticFab");
                // AddAccountWithContractors already seeded a group with this name, so creating it
                // again is refused.
                device.Do("type \"Название новой группы\" Поставщики");
                Shows("\"Группа с таким названием уже существует\"", device.Do("dialog positive"));
                // Closes the error. The next attempt uses a free name, and the new group becomes
                // the contractor's group.
                device.Do("dialog positive");
                device.Do("tap StaticFab");
                device.Do("type \"Название новой группы\" Партнёры");
                Shows("text_button_title_text SpecialTextView \"Партнёры\"", device.Do("dialog positive"));

                // The seeded organization is unpaid, so the registry check is refused with the
                // tariff offer.
                Shows("\"Оплатите тариф «Бизнес» или «Премиум», чтобы проверить контрагента.\"", device.Do("tap contractor_documents_focus_button"));
                device.Do("dialog positive");
                // Billing changes only on the backend. The app does not see the change until
                // something syncs, which is why the comment below is saved.
                server.SetBilling(organizationId, true, MobileTariffLevel.Business);
                // The comment's save syncs, and the app learns of the paid tariff.
                device.Do("tap contractor_add_comment_button");
                device.Do("type input_management_comment_text Звонить после обеда");
                Shows("ContractorCommentsText TextView \"Звонить после обеда\"", device.Do("menu action_save"));
                // Lets the sync finish, so the paid tariff is known before the check is tried
                // again.
                device.Do("wait");
                Shows("Screen: BrowserActivity", device.Do("tap contractor_documents_focus_button"));
                Shows("Left the app: android.intent.action.VIEW " + server.BaseUrl + "/stub/registry/6670123457", device.Do("menu view_in_browser"));

                // Because of the payment and act seeded with links, deletion is sent to the web
                // version instead.
                Shows("\"У вас многое связано с этим контрагентом. Чтобы удалить его, перейдите в веб-версию Эльбы.\"", device.Do("tap contractor_delete_button"));
                device.Do("dialog positive");
                // The outgoing documents list holds the seeded act, with its item and the
                // contractor chip.
                screen = device.Do("tap contractor_outcoming_documents_list_button");
                Shows("- Chip \"ООО Ромашка\"", screen);
                Shows("descriptionTextView TextView \"Консультация\"", screen);
                // Backs out to the contractors list.
                device.Do("back");
                device.Do("back");
                device.Do("back");

                // Лютик, seeded without links, can be deleted once the deletion is confirmed.
                device.Do("item RecyclerView 1");
                Shows("\"Удалить контрагента?\"", device.Do("tap contractor_delete_button"));
                Shows("RecyclerView RecyclerView (2 items)", device.Do("dialog Удалить"));
                device.Do("wait");
                lock (server.State)
                {
                    // Deletion sets the Deleted flag, and the row stays on the backend.
                    Assert.True(server.State.Entities.Contractors.Find(organizationId, Lyutik).Deleted);
                    var romashka = server.State.Entities.Contractors.Find(organizationId, Romashka);
                    Assert.False(romashka.Deleted);
                    // Single proves that the comment and the contact, with its added phone, each
                    // reached the backend once.
                    Assert.Equal("Звонить после обеда", romashka.Comments.Single().Text);
                    Assert.Equal("+7 900 000-00-00", romashka.Contacts.Single().Phone);
                }
            }
        }

        /// <summary>
        /// A bank account is added with a bank found by name, then by BIK, after the account number's mistakes
        /// (empty, not in roubles, not 20 digits, not matching the BIK, a second time); another is added, one is
        /// edited and one deleted.
        /// </summary>
        [Fact]
        public void ContractorBankAccountsAreAddedWithTheBankDirectoryEditedAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                // Bank accounts need no payments or documents.
                var organizationId = AddAccountWithContractors(server, "j22@test.ru", withLinks: false);
                OpenContractors(device, "j22@test.ru");
                device.Do("item RecyclerView 2");

                device.Do("tap contractor_add_bank_account_button");
                // With both fields empty, one message lists both missing parts.
                Shows("\"1. Необходимо ввести номер счёта\\n2. Выберите банк\"", device.Do("menu action_save_bank_account"));
                device.Do("tap bankQuasiEditLabeledArrowButton");
                device.Do("type \"Название или БИК банка\" сбер");
                // The name fragment is expected to match four banks in the directory.
                Shows("selectComboboxItemRecyclerView RecyclerView (4 items)", device.Do("wait"));
                // A BIK prefix in place of the name narrows the list to one bank, which the next
                // step picks.
                device.Do("type \"Название или БИК банка\" 0445251");
                Shows("SimpleAutocompleteListItemTextView TextView \"Банк ВТБ (ПАО)\"", device.Do("wait"));
                device.Do("item selectComboboxItemRecyclerView 0");
                device.Do("type accountNumber 40702840000000001234");
                // Differs from the accepted number only in the sixth to eighth digits, so the
                // rouble-only rule refuses it.
                Shows("\"Из мобильного приложения можно заводить только рублёвые счета\"", device.Do("menu action_save_bank_account"));
                // Nineteen digits fail the length rule.
                device.Do("type accountNumber 4070281000000000123");
                Shows("\"Номер расчётного счёта состоит из 20 цифр\"", device.Do("menu action_save_bank_account"));
                // Differs from the accepted number only in the ninth digit. The app asks whether
                // to save despite the BIK mismatch, and the negative answer keeps the editor open.
                device.Do("type accountNumber 40702810100000001234");
                Shows("\"Расчетный счёт не соответствует БИК банка. Вы уверены, что хотите сохранить его?\"", device.Do("menu action_save_bank_account"));
                device.Do("dialog negative");
                device.Do("type accountNumber 40702810000000001234");
                // A saved number is shown in groups of four after the currency sign.
                Shows("BankAccountsListAccountNumber TextView \"₽ 4070 2810 0000 0000 1234\"", device.Do("menu action_save_bank_account"));

                device.Do("tap contractor_add_bank_account_button");
                device.Do("tap bankQuasiEditLabeledArrowButton");
                device.Do("type \"Название или БИК банка\" 0445251");
                device.Do("wait");
                device.Do("item selectComboboxItemRecyclerView 0");
                // This number is already saved for the contractor, so it is refused.
                device.Do("type accountNumber 40702810000000001234");
                Shows("\"Такой счёт уже создан\"", device.Do("menu action_save_bank_account"));
                device.Do("type accountNumber 40702810400000005678");
                var screen = device.Do("menu action_save_bank_account");
                Shows("BankAccountsListAccountNumber TextView \"₽ 4070 2810 4000 0000 5678\"", screen);

                // Index 1 is the first account here, because the second account, saved last, heads
                // the list. The first account gets the comment.
                device.Do("item contractor_bankaccounts_list 1");
                device.Do("type commentInput Для оплаты актов");
                Shows("Для оплаты актов\\n\"", device.Do("menu action_save_bank_account"));
                // The account just saved is the default one and comes first.
                device.Do("item contractor_bankaccounts_list 1");
                Shows("\"Удалить счёт?\"", device.Do("tap deleteButton"));
                screen = device.Do("dialog Удалить");
                // Only the account with the comment is left on the list.
                Assert.DoesNotContain("5678", screen);
                Shows("\"₽ 4070 2810 0000 0000 1234\"", screen);

                device.Do("wait");
                lock (server.State)
                {
                    // Filtered on the Deleted flag, because deleted accounts can still be among
                    // the rows returned.
                    var kept = server.State.Entities.ContractorBankAccounts.All(organizationId).Where(x => !x.Deleted).ToArray();
                    Assert.Equal("40702810000000001234", kept.Single().Account.Account);
                    // The kept account is tied to the bank that was picked by BIK.
                    Assert.Equal("044525187", kept.Single().Account.BankInfo.Bik);
                }
            }
        }

        /// <summary>
        /// Last year holds nothing to reconcile, so no act can be made for it; for all time the act sums the
        /// contractor's act and payment, takes an opening balance typed in, and is saved, opened and previewed; a
        /// second act without it is made, and of the two listed one is deleted.
        /// </summary>
        [Fact]
        public void ReconciliationActsAreCalculatedSavedPreviewedListedAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                // With links, Ромашка has the 12 000 act and the 5 000 payment to reconcile.
                var organizationId = AddAccountWithContractors(server, "j23@test.ru", withLinks: true);
                OpenContractors(device, "j23@test.ru");
                device.Do("item RecyclerView 2");

                device.Do("tap contractor_documents_reconciliation_act_button");
                // Index 1 of the period list is expected to be last year. The seeded data fall on
                // the first day of the current year, so that period is empty and the act cannot be
                // completed.
                var screen = device.Do("item listViewMain 1");
                Shows("completeButton Button disabled", screen);
                Shows("noItemsTextView TextView", screen);
                device.Do("tap dateLabeledEditText");
                // Index 0, all time, takes in both the act and the payment.
                screen = device.Do("item listViewMain 0");
                Shows("totalIncomeTextButtonWithSumAndArrow TextButtonWithSumAndArrow\n    text_button_title_text SpecialTextView\n    sum_text MoneyTextView \"5 000,00 ₽\"", screen);
                Shows("sum_text MoneyTextView \"12 000,00 ₽\"", screen);
                // Owed to us: the 12 000 act minus the 5 000 payment gives 7 000.
                Shows("text_button_title_text SpecialTextView \"Вам должны\"\n    bottom_additional_text SpecialTextView\n    sum_text MoneyTextView \"7 000,00 ₽\"", screen);

                device.Do("tap initialSumTextButtonWithSumAndArrow");
                device.Do("tap modeQuasiEditLabeledArrowButton");
                // The mode at index 0 makes the 1 500 opening balance count against the debt: 7
                // 000 − 1 500 = 5 500.
                device.Do("item listViewMain 0");
                device.Do("type sumDecimalEditText 1500");
                Shows("sum_text MoneyTextView \"5 500,00 ₽\"", device.Do("menu save"));
                screen = device.Do("tap completeButton");
                Shows("Screen: DetailReconciliationActsActivity", screen);
                Shows("stateTextView SpecialTextView \"Вам должны\"\n  sumTextView SpecialTextView \"5 500 ₽\"", screen);
                Shows("Screen: ReconciliationPreviewViewModelActivity \"Акт сверки\"", device.Do("tap docPreviewImageSwitcher"));
                Shows("touchImageView TouchImageView", device.Do("wait"));
                device.Do("back");
                device.Do("back");

                // A second act for all time with no opening balance, so its total stays at 7 000.
                device.Do("tap contractor_documents_reconciliation_act_button");
                device.Do("item listViewMain 0");
                device.Do("tap completeButton");
                device.Do("back");
                screen = device.Do("tap contractor_documents_button_all_reconciliation");
                Shows("RecyclerView RecyclerView (2 items)", screen);
                Shows("sumTextView MoneyTextView \"7 000,00 ₽\"", screen);
                // Index 0 is expected to be the second act, because after the delete the only act
                // left on the backend is the 5 500 one.
                device.Do("item RecyclerView 0");
                device.Do("tap deleteButton");
                screen = device.Do("dialog Удалить");
                Shows("RecyclerView RecyclerView (1 items)", screen);

                device.Do("wait");
                lock (server.State)
                {
                    var acts = server.State.Entities.ReconciliationActs.All(organizationId).ToArray();
                    // Deletion keeps the row and sets its flag, so both acts are still there.
                    Assert.Equal(2, acts.Length);
                    // A sum owed to us is stored as a negative total.
                    Assert.Equal(new[] { -5500m }, acts.Where(x => !x.Deleted).Select(x => x.TotalSum));
                }
            }
        }

        /// <summary>
        /// An account with one company and, unless told otherwise, the contractors saved from another device before:
        /// Ромашка (a supplier), Лютик (a buyer) and the entrepreneur Петров (a supplier); with links, Ромашка paid us
        /// 5 000 and got an act of 12 000, both on the first day of the year. Returns the organization's id.
        /// </summary>
        private static Guid AddAccountWithContractors(BackendServer server, string email, bool withLinks, bool withContractors = true)
        {
            // Holds the backend state's lock for all the seeding. The tests take the same lock
            // when they read that state.
            lock (server.State)
            {
                var account = server.State.Accounts.Create(email, Password, demo: false);
                var id = server.State.Organizations.Create(account, MobileLegalFormType.UL).Id;
                // Returns early with only the account and the organization.
                if (!withContractors)
                    return id;
                var entities = server.State.Entities;
                // Contractor rows are saved under the organization id, so the static ids can
                // repeat across tests.
                entities.Contractors.Save(id, new MobileContractor { Id = Romashka, OrganizationId = id, Name = "ООО «Ромашка»", ShortName = "ООО Ромашка", Inn = "6670123457", Kpp = "667001001", EqualAddresses = true });
                entities.Contractors.Save(id, new MobileContractor { Id = Lyutik, OrganizationId = id, Name = "ООО «Лютик»", ShortName = "ООО Лютик", Inn = "6671987650", EqualAddresses = true });
                entities.Contractors.Save(id, new MobileContractor { Id = Petrov, OrganizationId = id, Name = "ИП Петров Пётр Петрович", ShortName = "ИП Петров П. П.", Inn = "667012345670", EqualAddresses = true });
                var suppliers = new MobileGroup { Id = Guid.NewGuid(), OrganizationId = id, Name = "Поставщики", Type = MobileGroupType.Contractor };
                var buyers = new MobileGroup { Id = Guid.NewGuid(), OrganizationId = id, Name = "Покупатели", Type = MobileGroupType.Contractor };
                entities.Groups.Save(id, suppliers);
                entities.Groups.Save(id, buyers);
                // Ромашка and the entrepreneur go into the supplier group and Лютик into the buyer
                // group. The group filter test relies on this split.
                entities.SaveContractorGroupMapping(id, Romashka, suppliers.Id);
                entities.SaveContractorGroupMapping(id, Petrov, suppliers.Id);
                entities.SaveContractorGroupMapping(id, Lyutik, buyers.Id);
                if (withLinks)
                {
                    // The first day of the current year falls in every period that includes this
                    // year and outside last year.
                    var newYear = new DateTime(DateTime.Today.Year, 1, 1);
                    entities.KdrLines.Save(id, new MobilePayment { Id = Guid.NewGuid(), OrganizationId = id, ContractorId = Romashka, Date = newYear, Sum = 5000, DocumentNumber = "17", CurrencyCharCode = "RUB" });
                    // The act's one item is 2 × 6 000 = 12 000, the amount the reconciliation test
                    // expects.
                    entities.SaveDocument(id, new MobileDocument { Id = Guid.NewGuid(), ContractorId = Romashka, Type = MobileDocumentType.Act, Number = "5", Date = newYear },
                        new[] { new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = "Консультация", Quantity = 2, Price = 6000, Sum = 12000 } });
                }
                return id;
            }
        }

        /// <summary>Logs in, skips the first run's offers and opens More → Контрагенты; returns the list's screen.</summary>
        private static string OpenContractors(DeviceRunner.Device device, string email)
        {
            // The account must already exist on the backend. The login and first-run steps come
            // from Steps.
            LogInToMainScreen(device, email);
            device.Do("tap rlMorePagesFragment");
            return device.Do("tap ContractorsButton");
        }
    }
}
