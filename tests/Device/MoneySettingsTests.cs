/*
 * Drives the Android app through DeviceRunner against a BackendServer from StubServer to check the
 * money tab, own requisites and bank accounts, settings and the tariff display. Each test seeds
 * accounts, organizations, payments or bills straight into server.State, launches the device,
 * sends text commands through device.Do and checks the returned text dump of the screen with
 * Shows, NotShown or Assert.StartsWith. Tests that need two starts create a data folder with
 * NewDataFolder, start the server themselves and launch the device twice with startServer: false,
 * so the app keeps its local data and picks up what changed on the server in between. Every direct
 * access to server.State happens inside lock(server.State), and most reads that check what the app
 * sent come after a "wait" command. The private helpers at the end build server-side entities and
 * repeat the bank-account editor steps.
 */
using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Money, own requisites and bank accounts, settings and the tariff, each from the
    /// program's start through the runner against the backend stand-in.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class MoneySettingsTests
    {
        /// <summary>
        /// BIK typed into the bank search in ChooseSberbank; the test expects the first search
        /// result to be the bank it names.
        /// </summary>
        private const string Sberbank = "044525225";
        /// <summary>An account number that matches Sberbank's BIK, and one that does not.</summary>
        private const string GoodAccount = "40702810200000000001";
        /// <summary>
        /// Used only when adding an own account, to make the app ask whether to keep a number that
        /// does not fit the chosen bank's BIK.
        /// </summary>
        private const string WrongAccount = "40702810000000000001";
        /// <summary>An entrepreneur's INN with the right check digits.</summary>
        private const string IpInn = "770708389324";

        /// <summary>
        /// The lines the server holds show in the money tab; the filter by direction and form of money leaves the
        /// cash incomes and shows their turnover, the filter by contractor the lines without one.
        /// </summary>
        [Fact]
        public void MoneyTabListsTheLinesAndFiltersThemWithTurnovers()
        {
            // Launch() with no arguments gives a device whose server is reached as device.Server;
            // all seeding below goes to that server.
            using (var device = DeviceRunner.Device.Launch())
            {
                // Unpaid is enough here: the tab lists and filters lines the server already holds,
                // and only creating new incomes is refused while unpaid.
                var organization = AddAccount(device.Server, "money-list@test.ru", paid: false);
                var contractor = DocumentsSteps.AddContractor(device.Server, organization, "ООО Ромашка");
                var account = PaymentsReportingSteps.AddBankAccount(device.Server, organization, GoodAccount, false);
                // Four lines: cash incomes of 2500 (with contractor) and 300 (without), a bank
                // income of 10000 and a bank expense of 700 (expense: true). Both bank lines point
                // at the account added above.
                AddPayment(device.Server, organization, MobileFormOfMoney.Cash, false, 2500, "к_оплатаКлиентами", contractor);
                AddPayment(device.Server, organization, MobileFormOfMoney.Cash, false, 300, "к_оплатаКлиентами", null);
                AddPayment(device.Server, organization, MobileFormOfMoney.Bank, false, 10000, "б_ОплатаКлиентамиТоваров", contractor, account);
                AddPayment(device.Server, organization, MobileFormOfMoney.Bank, true, 700, "б_ОплатаТоваров", contractor, account);
                LogInToMainScreen(device, "money-list@test.ru");

                // Each list count in this file is one more than the matching lines: 4 lines give 5
                // items, the 2 cash incomes give 3, the single line without a contractor gives 2.
                var screen = device.Do("tap rlMoneyFragment");
                Shows("baseListView RecyclerView (5 items)", screen);
                Shows("sum_text MoneyTextView \"10 000,00 ₽\"", screen);
                // The expense line shows with a minus sign; the income shows without one.
                Shows("sum_text MoneyTextView \"-700,00 ₽\"", screen);

                // The filter opens as its own screen; its choices are tapped there and applied
                // with apply_filters.
                Assert.StartsWith("Screen: KdrLineListFilterActivity", device.Do("menu filterItem"));
                device.Do("tap Поступления");
                device.Do("tap По кассе");
                // Incomes by cash keep 2500 and 300, so income turnover is 2 800 and outcome is 0,
                // since the only expense is by bank; the 10 000 bank income drops out.
                screen = device.Do("tap apply_filters");

                Shows("baseListView RecyclerView (3 items)", screen);
                Shows("turnoversIncome MoneyTextView \"2 800,00 ₽\"", screen);
                Shows("turnoversOutcome MoneyTextView \"0,00 ₽\"", screen);
                NotShown("10 000,00", screen);

                // Reset clears the direction and cash choices, so the contractor filter below is
                // applied on its own; the filter screen is opened again after the reset.
                device.Do("menu filterItem");
                device.Do("menu menu_reset");
                device.Do("menu filterItem");
                device.Do("tap Без контрагента");
                screen = device.Do("tap apply_filters");

                // Only the 300 cash income has no contractor, so it alone makes up the income
                // turnover.
                Shows("turnoversIncome MoneyTextView \"300,00 ₽\"", screen);
                Shows("baseListView RecyclerView (2 items)", screen);
                NotShown("ООО Ромашка", screen);
            }
        }

        /// <summary>
        /// While unpaid a new income is refused; once paid (the next start syncs the tariff), an income without a sum
        /// on the bank without an account says both, the cash income and a bank expense on a new account are saved, the
        /// income is edited and copied, the expense deleted: the stand-in holds what the app sent.
        /// </summary>
        [Fact]
        public void IncomeAndExpenseAreRecordedEditedCopiedAndDeleted()
        {
            // One data folder is shared by both launches, so the second start keeps the login and
            // never goes through LogInToMainScreen.
            var data = NewDataFolder();
            // The server is started here so it outlives both device launches; startServer: false
            // makes each launch use this one.
            using (var server = BackendServer.Start(StubServer.Program.DefaultPort))
            {
                var organization = AddAccount(server, "money-edit@test.ru", paid: false);
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    LogInToMainScreen(device, "money-edit@test.ru");
                    device.Do("tap rlMoneyFragment");
                    device.Do("tap FloatActionButton");
                    // While the organization is unpaid, choosing a cash income shows a refusal
                    // dialog instead of the editor.
                    var refused = device.Do("tap incomingCashControl");
                    Shows("\"Оплатите любой тариф, чтобы создавать новые поступления\"", refused);
                    device.Do("dialog positive");
                }
                // Billing changes between the launches; the app sees it only after the next start.
                server.SetBilling(organization, true, MobileTariffLevel.Business);
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    device.Do("tap rlMoneyFragment");
                    device.Do("tap FloatActionButton");
                    Assert.StartsWith("Screen: EditKdrLineActivity \"Поступление\"", device.Do("tap incomingCashControl"));
                    // Saving the untouched form lists both problems in one numbered message: the
                    // default bank form has no account, and there is no sum.
                    var screen = device.Do("menu menu_save");
                    Shows("\"1. Укажите расчётный счёт\\n2. Укажите сумму поступления\"", screen);

                    device.Do("tap form_of_money");
                    // Picks item 1 of the form-of-money list; the save below produces a ПКО, the
                    // cash income document, so that item is cash.
                    device.Do("item listViewMain 1");
                    device.Do("type sum 1500");
                    screen = device.Do("menu menu_save");
                    Assert.StartsWith("Screen: MainPageTabbedActivity \"Деньги\"", screen);
                    // The first cash income is numbered 1.
                    Shows("document_information TextView \"ПКО № 1\"", screen);

                    device.Do("tap FloatActionButton");
                    // The expense keeps a form that needs an account, so AddBankAccountInEditor
                    // creates one from inside the editor before saving.
                    device.Do("tap outcomingMoneyContainer");
                    device.Do("type sum 700");
                    AddBankAccountInEditor(device, GoodAccount);
                    screen = device.Do("menu menu_save");
                    Shows("sum_text MoneyTextView \"-700,00 ₽\"", screen);

                    // ItemWith gives the list position of the item holding that text, so the steps
                    // do not depend on the list's order.
                    device.Do("item baseListView " + ItemWith(screen, "1 500,00 ₽"));
                    device.Do("type sum 2000");
                    screen = device.Do("menu menu_save");
                    Shows("sum_text MoneyTextView \"2 000,00 ₽\"", screen);

                    // The copy opens a prefilled income editor; saving it adds a second 2 000
                    // income, so the list grows from 3 to 4 items.
                    device.Do("item baseListView " + ItemWith(screen, "2 000,00 ₽"));
                    screen = device.Do("tap copy_button");
                    Assert.StartsWith("Screen: EditKdrLineActivity \"Поступление\"", screen);
                    screen = device.Do("menu menu_save");
                    Shows("baseListView RecyclerView (4 items)", screen);

                    device.Do("item baseListView " + ItemWith(screen, "-700,00 ₽"));
                    device.Do("tap delete_button");
                    screen = device.Do("dialog positive");
                    Shows("baseListView RecyclerView (3 items)", screen);
                    NotShown("-700,00 ₽", screen);
                    // Lets the delete reach the server before the checks below read its state.
                    device.Do("wait");
                }
                lock (server.State)
                {
                    // Both live lines are 2 000 cash incomes with the same code, so their order
                    // does not matter; ToInt32 turns 2000.00 into "2000".
                    var lines = server.State.Entities.KdrLines.All(organization).Where(x => !x.Deleted);
                    Assert.Equal(new[] { "2000 к_оплатаКлиентами", "2000 к_оплатаКлиентами" },
                        lines.Select(x => decimal.ToInt32(x.Sum) + " " + x.OperationTypeCode));
                    // The deleted expense is still held, flagged Deleted, with its 700 sum.
                    Assert.Single(server.State.Entities.KdrLines.All(organization), x => x.Deleted && x.Sum == 700);
                    // Exactly one bank account exists, the one created in the editor, with
                    // currency RUB.
                    Assert.Equal("RUB", server.State.Entities.BankAccounts.All(organization).Single().CurrencyCharCode);
                }
            }
        }

        /// <summary>
        /// Push types on and off reach the stand-in for this device; the background mode is changed; the browser
        /// login's SMS second factor (set on the web) is turned off through the app; "delete account" opens the one-time
        /// web link, and once the account is gone the return to the settings ends on the pre-login screen.
        /// </summary>
        [Fact]
        public void SettingsChangePushesBackgroundModeBrowserLoginAndDeleteTheAccount()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                AddAccount(server, "settings@test.ru", paid: false);
                LogInToMainScreen(device, "settings@test.ru");
                // Set on the server, as the web would do it, after the app has logged in.
                server.SetSecondFactor("settings@test.ru", MobileTwoFactorAuthenticationType.SMS);
                device.Do("tap rlMorePagesFragment");
                device.Do("tap SettingsButton");

                // The pay switch starts off: it is turned on, then the task-and-reports switch is
                // turned on, then pay is turned off again.
                device.Do("tap push_pay_switch");
                var screen = device.Do("tap push_task_and_reports_switch");
                Shows("push_pay_switch SwitchCompat [x]", screen);
                screen = device.Do("tap push_pay_switch");
                Shows("push_pay_switch SwitchCompat [ ]", screen);
                Shows("push_task_and_reports_switch SwitchCompat [x]", screen);
                device.Do("wait");
                // The device's send types end without the pay type; the task-and-reports switch
                // covers Task and ReportStatusChanged, and LetterReceived is untouched. Single()
                // requires exactly one registered device.
                lock (server.State)
                    Assert.Equal(MobilePushNotificationType.Task | MobilePushNotificationType.ReportStatusChanged | MobilePushNotificationType.LetterReceived,
                        server.State.Accounts.Find("settings@test.ru").Devices.Values.Single().TypesToSend);

                device.Do("tap background_loading_mode_arrow_button");
                // Chooses the "off" option in the dialog; the caption shows the new mode.
                screen = device.Do("dialog Отключена");
                Shows("captionTextView TextView \"Отключена\"", screen);

                // The browser-login screen reflects the SMS second factor set on the server above.
                screen = device.Do("tap browser_login_button");
                Assert.StartsWith("Screen: OpenInBrowserSettingsActivity", screen);
                Shows("по паролю и СМС", screen);
                device.Do("tap disable_push_button");
                screen = device.Do("dialog Да, входить");
                Shows("\"Вход по паролю включён\"", screen);
                // Read without a wait: once the confirmation shows, the server already holds None.
                Assert.Equal(MobileTwoFactorAuthenticationType.None, server.GetAccount("settings@test.ru").SecondFactor);
                device.Do("dialog positive");
                device.Do("back");

                // The delete button opens a one-time login page whose name parameter points at
                // account deletion.
                screen = device.Do("tap delete_account_button");
                Assert.StartsWith("Screen: BrowserActivity", screen);
                Shows("/AccessControl/OneTimeLogin?token=", screen);
                Shows("&name=AccountDelete\"", screen);
                // The account is deleted on the server while the browser page is open; on going
                // back, the wait lets the app find out and land on the pre-login screen with an
                // empty back stack.
                server.DeleteAccount("settings@test.ru");
                device.Do("back");
                screen = device.Do("wait");
                Assert.StartsWith("Screen: PreloginActivity", screen);
                NotShown("Back stack:", screen);
            }
        }

        /// <summary>In demo the PIN and background settings say they are not there.</summary>
        [Fact]
        public void DemoSettingsSayTheyAreBlocked()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                // Enters the demo as an ИП and passes the first-run screen before opening
                // Settings.
                device.Do("tap registrationDemoButton");
                device.Do("tap ip_button");
                device.Do("tap FirstLoginComplete_NextButton");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap SettingsButton");

                // Both PIN and background mode answer with a dialog instead of opening their
                // screens.
                Shows("\"В демоверсии нельзя установить код на вход\"", device.Do("tap pincode_button"));
                device.Do("dialog positive");
                Shows("\"Возможность недоступна в демоверсии\"", device.Do("tap background_loading_mode_arrow_button"));
            }
        }

        /// <summary>
        /// An unpaid organization reads "free mode" and its pay link opens the one-time web link to the tariff
        /// choice, which the browser menu hands on to another app; once paid (the next start syncs it) the tariff and
        /// its end date show, and the pay link is gone.
        /// </summary>
        [Fact]
        public void TariffReadsFreeUntilPaidAndThePayLinkLeavesTheApp()
        {
            // Same two-start pattern as the income test: a shared data folder and one server for
            // both launches.
            var data = NewDataFolder();
            using (var server = BackendServer.Start(StubServer.Program.DefaultPort))
            {
                var organization = AddAccount(server, "tariff@test.ru", paid: false);
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    LogInToMainScreen(device, "tariff@test.ru");
                    device.Do("tap rlMorePagesFragment");
                    var screen = device.Do("tap SettingsButton");
                    Shows("tariff_text_view SpecialTextView \"Бесплатный режим\"", screen);

                    // The pay link opens the one-time login page, with the tariff choice page
                    // carried as its encoded return address.
                    screen = device.Do("tap tariff_ended_text_view");
                    Assert.StartsWith("Screen: BrowserActivity", screen);
                    Shows("returnUrl=http%3A%2F%2F127.0.0.1%3A5380%2F%2FBilling%2FTariffs%2FChooseTariff\"", screen);
                    // The browser menu hands the link to another app; the runner reports that as
                    // "Left the app" with the VIEW intent.
                    screen = device.Do("menu view_in_browser");
                    Shows("Left the app: android.intent.action.VIEW http://127.0.0.1:5380/AccessControl/OneTimeLogin?token=", screen);
                }
                // Paid with an end date and a tariff name; the settings line below is built from
                // both.
                server.SetBilling(organization, true, MobileTariffLevel.Business, new DateTime(2030, 12, 31), "Бизнес");
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    device.Do("tap rlMorePagesFragment");
                    var screen = device.Do("tap SettingsButton");
                    Shows("tariff_text_view SpecialTextView \"Тариф «Бизнес» до 31.12.2030\"", screen);
                    // The pay link's view is absent from the dump once the organization is paid.
                    NotShown("tariff_ended_text_view", screen);
                }
            }
        }

        /// <summary>
        /// A wrong INN says so, the right one fills the requisites from the registry; a name in Latin letters is
        /// refused, the fixed one with USN 6% and a phone typed by hand is saved to the stand-in; the INN is copied from
        /// its context menu and the requisites card's link is shared to another app.
        /// </summary>
        [Fact]
        public void RequisitesAreFilledByInnFromTheRegistryCheckedSavedAndShared()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "requisites@test.ru", paid: false);
                // The registry entry is looked up by INN when the app fills the requisites.
                server.AddToRegistry(new RegistryOrganization
                {
                    Inn = IpInn, Ogrn = "316774600000011", FullName = "ИП Петров Иван Сергеевич", Address = "г. Москва, ул. Ленина, 1",
                    BossSurname = "Петров", BossName = "Иван", BossPatronymic = "Сергеевич", RegistrationDate = new DateTime(2016, 3, 1)
                });
                LogInToMainScreen(device, "requisites@test.ru");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap RequisitesButton");

                // Differs from IpInn only in its last digit, which is enough for the check to
                // reject it.
                var screen = device.Do("type InnNumberEditText 770708389325");
                Shows("\"ИНН указан неверно, исправьте его\"", screen);
                // The right INN fills the form from the registry: for an ИП the OGRN field is
                // labelled ОГРНИП and there are no boss fields.
                screen = device.Do("type InnNumberEditText " + IpInn);
                Assert.StartsWith("Screen: EditRequisitesActivity", screen);
                Shows("surnameEditText LabeledEditText\n    - SpecialEditText \"Петров\"", screen);
                Shows("ogrnEditText LabeledNumberEditText hint=\"ОГРНИП\"\n    - NumberEditText \"316774600000011\"", screen);
                NotShown("bossSurnameEditText", screen);

                device.Do("type nameEditText Ivan");
                // The Latin name is refused only on save, with the message about Russian letters.
                Shows("\"Имя должно состоять из букв русского алфавита\"", device.Do("menu actionSave"));
                device.Do("type nameEditText Иван");
                device.Do("type phoneEditText +7 900 000-00-00");
                device.Do("tap usnCheckbox");
                // The saved card shows the full name from the registry and the tax mode the USN
                // checkbox set.
                screen = device.Do("menu actionSave");
                Assert.StartsWith("Screen: RequisitesActivity", screen);
                Shows("FullNameTextView TextView \"ИП Петров Иван Сергеевич\"", screen);
                Shows("TaxesTextView SpecialTextView \"— УСН, «Доходы»\"", screen);
                device.Do("wait");
                // After the wait, the organization's data on the server holds the INN, the
                // corrected name and the phone typed by hand.
                lock (server.State)
                {
                    var saved = server.State.Organizations.Find(organization).Data;
                    Assert.Equal(IpInn, saved.Inn);
                    Assert.Equal("Иван", saved.Name);
                    Assert.Equal("+7 900 000-00-00", saved.Phone);
                }

                // A long tap offers copying; the toast repeats the copied INN.
                Shows("Context menu: \"Скопировать\"", device.Do("longtap InnWithIconLabel"));
                Shows("Toast: \"Скопированный текст: " + IpInn + "\"", device.Do("context Скопировать"));
                device.Do("tap FloatActionButton");
                // Sharing the card asks the server for a link code, held in RequisitesLinks by
                // organization; it is read right after the dialog and must appear in the shared
                // text.
                screen = device.Do("dialog Отправить реквизитку");
                string code;
                lock (server.State)
                    code = server.State.RequisitesLinks[organization];
                Shows("Left the app: chooser \"Отправить\": android.intent.action.SEND text/plain", screen);
                Shows("/card/" + code + "\"", screen);
            }
        }

        /// <summary>
        /// On the requisites screen an empty account says what is missing, a number that does not match the bank's
        /// BIK asks first, two accounts are added, one gets a comment and the other is deleted.
        /// </summary>
        [Fact]
        public void OwnBankAccountsAreAddedEditedAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "accounts@test.ru", paid: false);
                // The organization already has an INN and a name when the app downloads it, so the
                // Requisites button opens the card with its account list.
                lock (server.State)
                {
                    var data = server.State.Organizations.Find(organization).Data;
                    data.Inn = IpInn;
                    data.Surname = "Петров";
                    data.Name = "Иван";
                }
                LogInToMainScreen(device, "accounts@test.ru");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap RequisitesButton");

                Assert.StartsWith("Screen: EditBankAccountActivity \"Новый расчётный счёт\"", device.Do("tap AddBankAccountButton"));
                // An empty account lists both missing items in one numbered message.
                Shows("\"1. Необходимо ввести номер счёта\\n2. Выберите банк\"", device.Do("menu action_save_bank_account"));
                device.Do("type accountNumber " + WrongAccount);
                ChooseSberbank(device);
                // A number that does not fit the BIK asks first; "Отредактировать" returns to the
                // editor so the number can be fixed.
                Shows("\"Расчетный счёт не соответствует БИК банка. Вы уверены, что хотите сохранить его?\"", device.Do("menu action_save_bank_account"));
                device.Do("dialog Отредактировать");
                device.Do("type accountNumber " + GoodAccount);
                var screen = device.Do("menu action_save_bank_account");
                Assert.StartsWith("Screen: RequisitesActivity", screen);

                device.Do("tap AddBankAccountButton");
                device.Do("type accountNumber 40702810500000000002");
                ChooseSberbank(device);
                screen = device.Do("menu action_save_bank_account");
                // The list shows the account number grouped, so the new one is found by its last
                // group.
                Shows("0002", screen);

                // Item 0 is the first account, which gets the comment; item 1, the second, is
                // deleted.
                device.Do("item BankAccountsQuasiList 0");
                device.Do("type commentInput Основной");
                device.Do("menu action_save_bank_account");
                device.Do("item BankAccountsQuasiList 1");
                device.Do("tap deleteButton");
                screen = device.Do("dialog positive");
                Assert.StartsWith("Screen: RequisitesActivity", screen);
                // Spaced is applied before splitting the dump into lines; exactly one line must
                // still carry an account number.
                Assert.Single(Spaced(screen).Split('\n'), x => x.Contains("BankAccountsListAccountNumber"));
                Shows("\\nОсновной\\n", screen);
                device.Do("wait");
                lock (server.State)
                {
                    var accounts = server.State.Entities.BankAccounts.All(organization).ToArray();
                    var kept = accounts.Single(x => !x.Deleted);
                    Assert.Equal("Основной", kept.Comment);
                    // The kept 20-digit number is cut into five groups of four joined by spaces,
                    // as the list shows it: GoodAccount gives "4070 2810 2000 0000 0001".
                    Shows(string.Join(" ", Enumerable.Range(0, 5).Select(i => kept.Account.Account.Substring(4 * i, 4))), screen);
                    // The removed account stays on the server, flagged Deleted.
                    Assert.Single(accounts, x => x.Deleted);
                }
            }
        }

        /// <summary>
        /// An income of 1 500 ₽ from a contractor is linked to the contractor's two bills (1 000 and 600 ₽): more
        /// than a bill's sum is refused, 1 000 and 500 are linked; then the second link is changed and the first removed,
        /// and the stand-in holds what is left. Leaving the editor then asks to save: with the sum cleared it stays open
        /// with the error, with the sum back it closes.
        /// </summary>
        [Fact]
        public void PaymentIsLinkedToTwoBillsThenChangedAndUnlinked()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "relations@test.ru", paid: true);
                var contractor = DocumentsSteps.AddContractor(server, organization, "ООО Ромашка");
                // Bill 11 is created a minute before bill 12, and the relations screen lists bill
                // 12 first (position 0, asserted below).
                AddBill(server, organization, contractor, "11", 1000, DateTime.Now.AddMinutes(-1));
                AddBill(server, organization, contractor, "12", 600, DateTime.Now);
                var payment = AddPayment(server, organization, MobileFormOfMoney.Cash, false, 1500, "к_оплатаКлиентами", contractor);
                LogInToMainScreen(device, "relations@test.ru");
                device.Do("tap rlMoneyFragment");
                // The list holds one item more than lines, so position 1 opens the single 1 500
                // income.
                device.Do("item baseListView 1");
                var screen = device.Do("tap edit_relation_button");
                Assert.StartsWith("Screen: PaymentRelationsActivity", screen);
                Assert.Equal(0, ItemWith(screen, "Счёт №12"));

                // Bill 11 is picked first and takes its full 1 000; bill 12 then gets the 500 left
                // of 1 500.
                device.Do("item recyclerView 1");
                screen = device.Do("item recyclerView 0");
                Shows("DecimalEditText \"500,00\"", screen);
                Shows("DecimalEditText \"1000,00\"", screen);
                // 700 goes into bill 12's field: more than its 600 sum, and 1 000 + 700 = 1 700
                // exceeds the 1 500 income, so both errors show.
                device.Do("type paymentBillRelationDecimalEditText 700");
                screen = device.Do("menu save");
                Shows("error=\"Можно связать не больше 600 ₽\"", screen);
                Shows("\"Связываемая сумма больше суммы поступления\"", screen);
                device.Do("type paymentBillRelationDecimalEditText 500");
                screen = device.Do("menu save");
                Assert.StartsWith("Screen: EditKdrLineActivity", screen);
                Shows("Счёт №11", screen);
                Shows("Счёт №12", screen);
                device.Do("wait");
                // Relations returns the live links sorted as text, so "11 1000" comes before "12
                // 500".
                Assert.Equal(new[] { "11 1000", "12 500" }, Relations(server, organization, payment));

                device.Do("tap edit_relation_button");
                // Bill 12's link drops to 400 and tapping bill 11 unlinks it, leaving only "12
                // 400".
                device.Do("type paymentBillRelationDecimalEditText 400");
                device.Do("item recyclerView 1");
                device.Do("menu save");
                device.Do("wait");
                Assert.Equal(new[] { "12 400" }, Relations(server, organization, payment));

                // Clearing the sum and going back asks to save; saving then keeps the editor open
                // with the missing-sum error, and after the sum is restored the same path closes
                // it.
                device.Do("type sum ");
                Shows("\"Изменения не сохранены\"", device.Do("back"));
                screen = device.Do("dialog Сохранить");
                Assert.StartsWith("Screen: EditKdrLineActivity", screen);
                Shows("errorlist_error_text TextView \"Укажите сумму поступления\"", screen);
                device.Do("type sum 1500");
                device.Do("back");
                Assert.StartsWith("Screen: MainPageTabbedActivity", device.Do("dialog Сохранить"));
            }
        }

        // ---- helpers ----

        /// <summary>An account with one ИП on the stand-in, paid on the Business tariff or not; its organization's id.</summary>
        private static Guid AddAccount(BackendServer server, string email, bool paid)
        {
            // Qualified because the class's own AddAccount hides the one brought in by using
            // static, so an unqualified two-argument call would not bind to it.
            var organization = Steps.AddAccount(server, email);
            // Unpaid leaves billing as Steps.AddAccount set it; paid turns on the Business tariff.
            if (paid)
                server.SetBilling(organization, true, MobileTariffLevel.Business);
            return organization;
        }

        /// <summary>A bill to the contractor with one item of that sum, as the server holds it.</summary>
        private static Guid AddBill(BackendServer server, Guid organization, Guid contractor, string number, decimal sum, DateTime created)
        {
            // The bill waits for payment; Created sets the order the relations screen lists bills
            // in.
            var bill = new MobileDocument
            {
                Id = Guid.NewGuid(), OrganizationId = organization, Type = MobileDocumentType.Bill, Number = number,
                Date = DateTime.Today, Created = created, ContractorId = contractor, Status = MobileDocumentStatus.WaitingForPayment
            };
            // One item with quantity 1 makes the bill's total equal to sum.
            var item = new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = "Услуги", Quantity = 1, Price = sum, Sum = sum };
            lock (server.State)
                server.State.Entities.SaveDocument(organization, bill, new[] { item });
            return bill.Id;
        }

        /// <summary>The payment's live links on the stand-in, as "bill number, sum", by bill number.</summary>
        private static string[] Relations(BackendServer server, Guid organization, Guid payment)
        {
            lock (server.State)
            {
                var entities = server.State.Entities;
                // Keeps only this payment's links not flagged Deleted and looks up each bill to
                // get its number; ToInt32 drops the fraction of the linked sum.
                return entities.PaymentBillRelations.All(organization)
                    .Where(x => x.PaymentId == payment && !x.Deleted)
                    .Select(x => entities.Documents.Find(organization, x.BillId).Number + " " + decimal.ToInt32(x.UsedSum))
                    .OrderBy(x => x)
                    .ToArray();
            }
        }

        /// <summary>A money line the server holds (as a bank's statement would bring it), linkable as the stand-in decides.</summary>
        private static Guid AddPayment(BackendServer server, Guid organization, MobileFormOfMoney form, bool expense, decimal sum,
            string operationType, Guid? contractor, Guid? bankAccount = null)
        {
            // TaxSum equals sum; the document type is РКО for a cash expense, ПКО for a cash
            // income and ПП for any bank line. First throws InvalidOperationException when the
            // operation code has no reference entry.
            var payment = new MobilePayment
            {
                Id = Guid.NewGuid(), OrganizationId = organization, FormOfMoney = form, IsCredit = expense, Sum = sum, TaxSum = sum,
                Date = DateTime.Today, OperationTypeCode = operationType, ContractorId = contractor, BankAccountId = bankAccount,
                OperationTypeDescription = PaymentReferences.Load().OperationTypeReference.First(x => x.Key == operationType).Caption,
                KdrDocumentTypeCode = form == MobileFormOfMoney.Cash ? (expense ? "РКО" : "ПКО") : "ПП", CurrencyCharCode = "RUB"
            };
            // Computed from the finished payment, so it has to follow the initializer.
            payment.CanGetRelations = MoneyApi.CanGetRelations(payment);
            lock (server.State)
                return server.State.Entities.KdrLines.Save(organization, payment).Id;
        }

        /// <summary>From the money editor: "add account", a number, Sberbank found by its BIK, save.</summary>
        private static string AddBankAccountInEditor(DeviceRunner.Device device, string number)
        {
            // The editor's add button must open the bank-account editor; the method returns the
            // screen shown after saving.
            Assert.StartsWith("Screen: EditBankAccountActivity", device.Do("tap add_bank_account_button"));
            device.Do("type accountNumber " + number);
            ChooseSberbank(device);
            return device.Do("menu action_save_bank_account");
        }

        private static void ChooseSberbank(DeviceRunner.Device device)
        {
            // Opens the bank picker, types the BIK into the field found by its hint text, waits
            // for the search, then taps the first result and checks the bank's name on the screen.
            device.Do("tap bankQuasiEditLabeledArrowButton");
            device.Do("type \"Название или БИК банка\" " + Sberbank);
            device.Do("wait");
            Shows("\"ПАО Сбербанк\"", device.Do("item selectComboboxItemRecyclerView 0"));
        }
    }
}
