using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using StubServer;
using Xunit;
using static Tests.Device.PaymentsReportingSteps;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Payment orders and reporting from the program's start, through the runner, against the backend stand-in:
    /// the reporting tasks, self-insurance contributions, patents and the SZV-M report by SMS and by the cloud signature.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class PaymentsReportingTests
    {
        /// <summary>
        /// While the tariff is unpaid the dashboard's + refuses a payment order; after a test's SetBilling at the
        /// «Бизнес» tariff (Profi) a fresh login makes one by hand (the mistakes: no contractor, no sum, a past date)
        /// and one from an incoming bill, and edits one; the stand-in holds each.
        /// </summary>
        [Fact]
        public void PaymentOrdersAreRefusedUnpaidThenMadeByHandAndFromABillAndEdited()
        {
            // The server is started on its own because this test launches the app twice against
            // the same data; both launches pass startServer: false so they reuse this server
            // instead of bringing up their own.
            using (var server = BackendServer.Start(StubServer.Program.DefaultPort))
            {
                var organizationId = AddEntrepreneur(server, "orders@test.ru");
                // Only this contractor's id is kept, because both saved orders must end up with
                // it. The second contractor exists so the picker has more than one entry to choose
                // from.
                var contractorId = AddContractor(server, organizationId, "ООО Ромашка", "7707083893");
                AddContractor(server, organizationId, "ООО Лютик", "7736207543");
                // The incoming bill is numbered 15 for 4 800. It is what the "from a bill" path
                // finds later, and that sum is one of the two the final check expects.
                AddIncomingBill(server, organizationId, contractorId, "15", 4800);
                using (var device = DeviceRunner.Device.Launch(startServer: false))
                {
                    LogInToMainScreen(device, "orders@test.ru");
                    device.Do("tap FloatActionButton2");
                    // On the unpaid tariff the + for payment orders does not open the creation
                    // screen; the returned screen is expected to carry the tariff-upgrade message
                    // instead.
                    Assert.Contains("\"Для создания платёжных поручений перейдите на тариф «Бизнес»\"", device.Do("tap planned_payment_clickable_fab"));
                }

                // Billing is changed between the two launches, and the second launch logs in
                // afresh, so the app picks up the paid tariff instead of the state it loaded in
                // the first session.
                server.SetBilling(organizationId, true, MobileTariffLevel.Profi, tariffName: "Бизнес");
                using (var device = DeviceRunner.Device.Launch(startServer: false))
                {
                    LogInToMainScreen(device, "orders@test.ru");
                    device.Do("tap FloatActionButton2");
                    Assert.StartsWith("Screen: PlannedPaymentCreatingOfferActivity", device.Do("tap planned_payment_clickable_fab"));
                    device.Do("tap PlannedPaymentCreatingOfferButtonManual");
                    // Saving the empty form is expected to report both missing fields at once, the
                    // contractor and the sum, before any of them is filled in.
                    var screen = device.Do("menu Menu_Main_Save");
                    Assert.Contains("Укажите контрагента", screen);
                    Assert.Contains("Укажите сумму", screen);
                    device.Do("tap Screen_PlannedPayment_Edit_Contractor_QuasiEditLabeledEditText");
                    // Item 1 of the contractor picker is the entry that the saved detail later
                    // shows as «ООО Ромашка».
                    device.Do("item selectComboboxItemRecyclerView 1");
                    device.Do("type Screen_PlannedPayment_Edit_Sum_LabeledDecimalEditText 15000");
                    device.Do("tap Screen_PlannedPayment_Edit_Nds_QuasiEditLabeledEditText");
                    device.Do("item listViewMain 4");
                    // A fixed date in the past must be refused. The accepted date is built
                    // relative to today, so the test stays valid whatever day it runs.
                    PickDate(device, "Screen_PlannedPayment_Edit_Date_LabeledEditText", new DateTime(2020, 3, 1));
                    Assert.Contains("errorlist_error_text TextView \"Укажите дату не из прошлого\"", device.Do("menu Menu_Main_Save"));
                    PickDate(device, "Screen_PlannedPayment_Edit_Date_LabeledEditText", DateTime.Today.AddDays(3));
                    screen = device.Do("menu Menu_Main_Save");
                    Assert.StartsWith("Screen: PlannedPaymentDetailActivity", screen);
                    Assert.Contains("valueTextView SpecialTextView \"ООО Ромашка\"", screen);

                    device.Do("menu action_planned_payment_detail_edit");
                    device.Do("type Screen_PlannedPayment_Edit_Sum_LabeledDecimalEditText 16000");
                    Assert.Contains("valueTextView SpecialTextView \"16\u00A0000\"", device.Do("menu Menu_Main_Save"));

                    device.Do("back");
                    device.Do("tap FloatActionButton2");
                    device.Do("tap planned_payment_clickable_fab");
                    // The second order is made from the seeded bill: the list of bills offered for
                    // payment opens, and its first row is expected to carry the text «Оплата по
                    // счёту №15».
                    screen = device.Do("tap PlannedPaymentCreatingOfferButtonSelect");
                    Assert.StartsWith("Screen: DocumentsForCreatingPlannedPaymentListActivity", screen);
                    screen = device.Do("item RecyclerView 0");
                    Assert.Contains("\"Оплата по счёту №15", screen);
                    screen = device.Do("menu Menu_Main_Save");
                    Assert.StartsWith("Screen: PlannedPaymentDetailActivity", screen);
                }
                var payments = server.State.Entities.PlannedPayments.All(organizationId).OrderBy(x => x.Sum).ToArray();
                Assert.Equal(new[] { 4800m, 16000m }, payments.Select(x => x.Sum));
                // Both orders must point to the same contractor: the manual one picked it from the
                // list, and the bill-based one took it from the seeded bill.
                Assert.All(payments, x => Assert.Equal(contractorId, x.ContractorId));
            }
        }

        /// <summary>
        /// On «Платёжка на основе счёта» a new incoming bill is typed by hand (the recognition offer's manual way)
        /// and saved; the payment order made from it is saved with the bill's contractor and sum.
        /// </summary>
        [Fact]
        public void PaymentOrderIsMadeFromANewIncomingBill()
        {
            using (var server = BackendServer.Start(StubServer.Program.DefaultPort))
            {
                var organizationId = AddEntrepreneur(server, "bill-order@test.ru");
                var contractorId = AddContractor(server, organizationId, "ООО Гербера", "5406123450");
                // The tariff is paid before the first launch, so this test needs only one session
                // and reaches the order creation screen directly.
                server.SetBilling(organizationId, true, MobileTariffLevel.Profi, tariffName: "Бизнес");
                using (var device = DeviceRunner.Device.Launch(startServer: false))
                {
                    LogInToMainScreen(device, "bill-order@test.ru");
                    device.Do("tap rlMorePagesFragment");
                    device.Do("tap PlannedPaymentsButton");
                    device.Do("tap FloatActionButton");
                    device.Do("tap PlannedPaymentCreatingOfferButtonSelect");
                    // When no bill is to be picked, a new one is created here. The recognition
                    // offer is bypassed through its manual way on the next step.
                    device.Do("tap createDocumentButton");
                    Assert.StartsWith("Screen: EditDocumentActivity \"Новый счёт\"", device.Do("tap manualCreating"));
                    device.Do("type edit_document_number ВС-7");
                    device.Do("tap edit_document_contractor");
                    device.Do("item selectComboboxItemRecyclerView 1");
                    // The added line is 3 units at 2 450, so the bill and the order made from it
                    // total 7 350.
                    DocumentsSteps.AddItem(device, "Ремонт кровли", "3", "шт", "2450");
                    // Saving the new bill leads straight into the order editor, which is already
                    // filled from that bill's number; it does not return to the bill list.
                    var screen = device.Do("menu menu_save");
                    Assert.StartsWith("Screen: EditPlannedPaymentActivity", screen);
                    Shows("\"Оплата по счёту №ВС-7", screen);
                    Assert.StartsWith("Screen: PlannedPaymentDetailActivity", device.Do("menu Menu_Main_Save"));
                }
                // Assert.Single also proves that nothing but the typed bill was stored, since this
                // organization starts with no documents.
                var bill = Assert.Single(server.State.Entities.Documents.All(organizationId));
                Assert.Equal(MobileDocumentType.IncomingBill, bill.Type);
                var payment = Assert.Single(server.State.Entities.PlannedPayments.All(organizationId));
                Assert.Equal(7350m, payment.Sum);
                Assert.Equal(contractorId, payment.ContractorId);
            }
        }

        /// <summary>
        /// The unpaid payment orders are listed and filtered by contractor; one is marked paid with a money line
        /// (the detail shows the write-off), then unpaid with the line deleted; another is marked paid without a line,
        /// and a third is deleted. The stand-in holds each change.
        /// </summary>
        [Fact]
        public void PaymentOrdersAreListedFilteredMarkedPaidAndUnpaidAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "list@test.ru");
                AddBankAccount(server, organizationId);
                var romashka = AddContractor(server, organizationId, "ООО Ромашка", "7707083893");
                var lutik = AddContractor(server, organizationId, "ООО Лютик", "7736207543");
                var first = AddPlannedPayment(server, organizationId, romashka, 1000, "Оплата по счёту № 1");
                var second = AddPlannedPayment(server, organizationId, lutik, 2000, "Оплата по счёту № 2");
                var third = AddPlannedPayment(server, organizationId, romashka, 3000, "Оплата по счёту № 3");
                server.SetBilling(organizationId, true, MobileTariffLevel.Business);
                LogInToMainScreen(device, "list@test.ru");
                device.Do("tap rlMorePagesFragment");
                var screen = device.Do("tap PlannedPaymentsButton");
                // The list reports 4 items for the three seeded orders. The count is the same
                // after filtering, so the filter check below rests on the contractor names and not
                // on the count.
                Assert.Contains("RecyclerView RecyclerView (4 items)", screen);

                device.Do("menu searchFilters");
                device.Do("tap Выбрать...");
                // Item 1 of the contractor picker narrows the list to Ромашка; this is shown by
                // Лютик's absence and order № 3's presence on the filtered screen.
                device.Do("item selectComboboxItemRecyclerView 1");
                screen = device.Do("tap apply_filters");
                Assert.Contains("RecyclerView RecyclerView (4 items)", screen);
                Assert.DoesNotContain("ООО Лютик", screen);
                Assert.Contains("screen_planned_payment_cell_description SpecialTextView \"Оплата по счёту № 3\"", screen);

                OpenItem(device, screen, "Оплата по счёту № 1");
                device.Do("tap PlannedPaymentPaymentDetailStatusLabeledArrowButton");
                device.Do("tap PlannedPaymentStatusChangeActivityPaidCell");
                // The number typed for the money line, 7, is read back from the stored line below.
                // This proves that marking the order paid created that line with this number.
                device.Do("type PlannedPaymentStatusChangeActivityNumberForKdrLabeledEditText 7");
                screen = device.Do("menu PlannedPaymentStatusChangeActivityMenuItemSaveButton");
                Assert.Contains("captionTextView TextView \"Оплачена\"", screen);
                Assert.Contains("captionTextView TextView \"Платёжное поручение\\nот ", screen);
                // KDRLineId.Value throws if the order was saved as paid without a line, so this
                // line also checks that the link exists.
                var line = server.State.Entities.PlannedPayments.Find(organizationId, first).KDRLineId.Value;
                Assert.Equal("7", server.State.Entities.KdrLines.Find(organizationId, line).DocumentNumber);

                device.Do("tap PlannedPaymentPaymentDetailStatusLabeledArrowButton");
                device.Do("tap PlannedPaymentStatusChangeActivityUnpaidCell");
                // Going back to unpaid asks whether to delete the write-off. Confirming it should
                // leave the stored line flagged Deleted and not remove it, which the next check
                // reads through the same id.
                screen = device.Do("dialog Удалить списание");
                Assert.Contains("captionTextView TextView \"Не оплачена\"", screen);
                Assert.True(server.State.Entities.KdrLines.Find(organizationId, line).Deleted);

                // Back returns to the filtered list, and that screen is searched for order № 3,
                // because list positions change as orders change status.
                Assert.Contains("\"Оплата по счёту № 3\"", OpenItem(device, device.Do("back"), "Оплата по счёту № 3"));
                device.Do("tap PlannedPaymentPaymentDetailButtonDelete");
                Assert.True(server.State.Entities.PlannedPayments.Find(organizationId, third).Deleted);

                // The filters are reset before looking for order № 2. Its contractor, Лютик, is
                // hidden by the filter still in force.
                device.Do("tap filtersChipsBlock");
                device.Do("menu searchFilters");
                device.Do("menu menu_reset");
                screen = OpenItem(device, device.Do("tap apply_filters"), "Оплата по счёту № 2");
                Assert.Contains("\"Оплата по счёту № 2\"", screen);
                device.Do("tap PlannedPaymentPaymentDetailStatusLabeledArrowButton");
                device.Do("tap PlannedPaymentStatusChangeActivityPaidCell");
                // Unticking the checkbox marks the order paid without creating a money line, so
                // the stored order must be Paid with no KDRLineId.
                device.Do("tap PlannedPaymentStatusChangeActivityKdrCheckbox");
                Assert.Contains("captionTextView TextView \"Оплачена\"", device.Do("menu PlannedPaymentStatusChangeActivityMenuItemSaveButton"));
                var paid = server.State.Entities.PlannedPayments.Find(organizationId, second);
                Assert.Equal(Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobilePlannedPaymentStatus.Paid, paid.Status);
                Assert.Null(paid.KDRLineId);
            }
        }

        /// <summary>
        /// Payment orders are paid from the organization's accounts: through the integrated bank, signed on its page
        /// in the app's browser (the runner plays its redirect back); a taken order number is warned of and the orders go
        /// down as a file for the internet bank; from the account whose bank takes no signature they are added to the
        /// internet bank.
        /// </summary>
        [Fact]
        public void PaymentOrdersArePaidInTheBankPageDownloadedAndSentToTheInternetBank()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "pay@test.ru");
                // There are two accounts. The first is set up for signing in the integrated bank,
                // the second takes no signature, so its orders go to the internet bank.
                var signing = AddBankAccount(server, organizationId);
                var internetBank = AddBankAccount(server, organizationId, "40802810900000000003", false);
                server.SetBankIntegration(organizationId, signing, true);
                server.SetBankIntegration(organizationId, internetBank, false);
                server.SetBilling(organizationId, true, MobileTariffLevel.Profi, tariffName: "Бизнес");
                var contractorId = AddContractor(server, organizationId, "ООО Ромашка", "7707083893");
                var first = AddPlannedPayment(server, organizationId, contractorId, 1000, "Оплата по счёту № 1");
                AddPlannedPayment(server, organizationId, contractorId, 2000, "Оплата по счёту № 2");
                AddPlannedPayment(server, organizationId, contractorId, 3000, "Оплата по счёту № 3");
                LogInToMainScreen(device, "pay@test.ru");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap PlannedPaymentsButton");

                // Item 1 opens the first seeded order, the one whose status is later checked as
                // Paid.
                device.Do("item RecyclerView 1");
                var screen = device.Do("tap PlannedPaymentPaymentDetailBlueButtonPayment");
                Assert.Contains("completeButton Button \"Оплатить\"", screen);
                device.Do("tap completeButton");
                screen = WaitFor(device, "Screen: PlannedPaymentPayInIntegratedBankBrowserActivity");
                // The bank page's URL carries the return address as an escaped query value. It is
                // cut out and unescaped so the test can follow the redirect the bank page would
                // make.
                var back = Uri.UnescapeDataString(System.Text.RegularExpressions.Regex.Match(screen, "url=\"" + PlannedPaymentsApi.BankSite + "[^\"]*return=([^\"]*)\"").Groups[1].Value);
                Assert.StartsWith(server.BaseUrl + "/BankSignature/Done?ids=", back);
                screen = device.Do("link " + back);
                Assert.Contains("titleSpecialTextView SpecialTextView \"Платёжка оплачена\"", screen);
                Assert.Equal(Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobilePlannedPaymentStatus.Paid, server.State.Entities.PlannedPayments.Find(organizationId, first).Status);

                device.Do("tap firstButton");
                device.Do("item RecyclerView 1");
                // The order number offered is 2, and typing 1 is expected to warn that number 1
                // was already used for a write-off this year.
                Assert.Contains("NumberEditText \"2\"", device.Do("tap PlannedPaymentPaymentDetailBlueButtonPayment"));
                device.Do("type numberEditText 1");
                WaitFor(device, "error=\"Вы уже создавали в текущем году списание с номером 1\"");
                device.Do("type numberEditText 2");
                device.Do("tap downloadButton");
                // Downloading the file for the internet bank leaves the app, which the runner
                // reports as "Left the app:" on the completion screen.
                screen = device.Do("dialog Файл для интернет-банка");
                Assert.StartsWith("Screen: SelfInsuranceAndPlannedPaymentCompleteActivity", screen);
                Assert.Contains("Left the app:", screen);

                device.Do("tap firstButton");
                device.Do("item RecyclerView 2");
                device.Do("tap PlannedPaymentPaymentDetailBlueButtonPayment");
                // The account that takes no signature turns the same button into «Добавить в
                // интернет-банк». The scroll is needed to bring it into the dump.
                Assert.Contains("completeButton Button \"Добавить в интернет-банк\"", device.Do("scroll recyclerView 1"));
                device.Do("tap completeButton");
                WaitFor(device, "Screen: SelfInsuranceAndPlannedPaymentCompleteActivity");
            }
        }

        /// <summary>
        /// An entrepreneur without requisites sees the inline requisites block; a wrong INN is refused, the right
        /// one with USN and a registration date is saved, and the tasks the server then has appear: the current ones
        /// (a task the app can't do opens its own screen, a future one does not open), the completed one in its tab.
        /// </summary>
        [Fact]
        public void TaskListAsksForRequisitesThenShowsCurrentFutureAndCompletedTasks()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                AddAccount(server, "tasks@test.ru");
                // The account is created without requisites, so its first organization is looked
                // up to attach tasks; at this point it has no INN.
                var organizationId = server.GetAccount("tasks@test.ru").Organizations[0].Id;
                // A completed task for 2023 is seeded before login. It must not appear among the
                // current tasks, only later in the «Завершённые» tab.
                server.AddReportingTask(organizationId, new ReportingTaskSpec { Kind = ReportingTaskKind.Other, Year = 2023, State = ReportingTaskState.Completed });
                var screen = OpenTasks(device, "tasks@test.ru");
                Assert.Contains("Menu: ActionSave", screen);
                // Without requisites the tasks screen shows the requisites block with a save
                // action and has no task list at all.
                Assert.DoesNotContain("RecyclerView RecyclerView", screen);

                screen = device.Do("type inn 500100732250");
                // This INN is expected to be refused with the error shown on the screen; the INN
                // from Steps is then accepted.
                Assert.Contains("errorlist_error_text TextView \"ИНН указан неверно, исправьте его\"", screen);

                device.Do("type inn " + Inn);
                device.Do("tap UsnSwitch");
                device.Do("tap onExistingInn");
                // The picker's type command replaces the text the dialog shows, today's date in
                // dd.MM.yyyy, with the registration date 01.03.2020.
                device.Do("type " + DateTime.Today.ToString("dd.MM.yyyy") + " 01.03.2020");
                Assert.Contains("onExistingInn LabeledEditText\n    - SpecialEditText \"01.03.2020\"", device.Do("dialog positive"));
                // These two tasks are added after the requisites are typed but before they are
                // saved. The list that appears after the save must show them: the March one at
                // index 0 and the yearly future one at index 1.
                server.AddReportingTask(organizationId, new ReportingTaskSpec { Kind = ReportingTaskKind.Other, Year = 2024, Month = 3, State = ReportingTaskState.Actual });
                server.AddReportingTask(organizationId, new ReportingTaskSpec { Kind = ReportingTaskKind.Other, Year = 2024, State = ReportingTaskState.Future });
                screen = device.Do("menu ActionSave");

                Assert.Equal(Inn, server.GetAccount("tasks@test.ru").Organizations[0].Inn);
                Assert.DoesNotContain("inn LabeledNumberEditText", screen);
                Assert.Contains("#0 - LinearLayout\n      title TextView \"Декларация по УСН за\u00A0март\u00A02024\"", screen);
                Assert.Contains("#1 - LinearLayout\n      title TextView \"Декларация по УСН за\u00A02024\u00A0год\"", screen);
                // Tapping the future task keeps the user on the list, while the current one opens
                // the screen saying the task can't be done in the app.
                Assert.StartsWith("Screen: TasksListActivity", device.Do("item RecyclerView 1"));
                screen = device.Do("item RecyclerView 0");
                Assert.StartsWith("Screen: TaskCantBeDoneInMobileActivity", screen);
                Assert.Contains("\"Эльба пока не умеет выполнять задачу в приложении\"", screen);

                device.Do("back");
                screen = device.Do("tap Завершённые");
                // The completed tab holds exactly one row, the 2023 task seeded at the start.
                Assert.Contains("RecyclerView RecyclerView (1 items)\n    #0 - LinearLayout\n      title TextView \"Декларация по УСН за\u00A02023\u00A0год\"", screen);
            }
        }

        /// <summary>
        /// A self-insurance task asks the COVID question first (its button stays disabled without an answer), then
        /// shows the fixed sums and 1% of the income; the manual income, an overpayment and the USN excess each change
        /// the sum on the stand-in. Unpaid, the task can't be paid; once billing is paid it is paid by receipts and
        /// completed, and leaves the current tasks. The year before asks for the contributions promised: without their
        /// documents and dates they are refused; one paid, one not, the sum counts the paid one.
        /// </summary>
        [Fact]
        public void SelfInsuranceTaskComputesTheSumThenIsPaidByReceiptsAndCompleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "contributions@test.ru");
                // The COVID status makes the app ask the COVID question before the calculation.
                // Its complete button stays disabled until an answer is chosen.
                server.AddReportingTask(organizationId, SelfInsuranceTask(MobileSelfInsuranceTaskInfo.TaskStatus.COVID));
                OpenTasks(device, "contributions@test.ru");

                var screen = device.Do("item RecyclerView 0");
                Assert.StartsWith("Screen: CovidTaskActivity", screen);
                Assert.Contains("completeButton Button disabled", screen);
                device.Do("tap noSuffreRadioButton");
                screen = device.Do("tap completeButton");
                Assert.StartsWith("Screen: SelfInsuranceActivity \"Страховые взносы\"", screen);
                Assert.Contains("\"Оплатите Эльбу, чтобы выполнить задачу.", screen);
                // 51 842 is the fixed 36 723 plus 9 119, plus 1% of the income above 300 000: (900
                // 000 − 300 000) × 1% = 6 000. No complete button is shown while the tariff is
                // unpaid.
                Assert.Contains("sumTextView MoneyTextView \"51\u2009842,00\u2009₽\"", screen);
                Assert.DoesNotContain("completeButton", screen);
                Assert.Contains("sum2 QuasiEditLabeledArrowButton\n    labeledEditText LabeledEditText hint=\"Медицинское страхование\"\n      - SpecialEditText \"9\u00A0119,00\"", device.Do("tap fixedContributionsButton"));
                device.Do("back");

                device.Do("tap pfrInsuranceFloatButton");
                device.Do("type Sum1PercentDecimalEditText 1000000");
                // An income of 1 000 000 typed by hand gives 1% of 700 000 = 7 000, so the total
                // rises from 51 842 to 52 842.
                Assert.Contains("\"52\u2009842,00\u2009₽\"", device.Do("menu up"));
                device.Do("tap showOverpaymentsButton");
                device.Do("type pfrInsuranceFixedLabeledDecimalEditText 2000");
                // An overpayment of 2 000 lowers the total from 52 842 to 50 842.
                Assert.Contains("\"50\u2009842,00\u2009₽\"", device.Do("menu action_complete"));
                device.Do("tap pfrInsuranceFloatButton");
                device.Do("tap UsnExcessButton");
                device.Do("type SelfInsuranceUsnExcessInput 50000");
                device.Do("menu OkMenuItem");
                // The USN excess of 50 000 lowers the total by 500, which is 1% of the sum typed,
                // so 50 842 becomes 50 342.
                Assert.Contains("\"50\u2009342,00\u2009₽\"", device.Do("menu up"));

                // Billing is paid while the task screen is open. The screen is then reopened from
                // the list so it loads the paid state and shows the payment button.
                server.SetBilling(organizationId, true, MobileTariffLevel.Business);
                device.Do("back");
                Assert.StartsWith("Screen: TasksListActivity", device.Do("back"));
                screen = device.Do("item RecyclerView 0");
                Assert.Contains("completeButton Button \"Выбрать способ оплаты\"", screen);
                device.Do("tap completeButton");
                // The scroll brings the receipts button into view; this task pays by receipts
                // instead of through an account.
                Assert.Contains("completeButton Button \"Скачать 2 квитанции\"", device.Do("scroll recyclerView 1"));
                screen = device.Do("tap completeButton");
                Assert.StartsWith("Screen: SelfInsuranceAndPlannedPaymentCompleteActivity", screen);
                Assert.Contains("Left the app: chooser ", screen);
                Assert.StartsWith("Screen: MainPageTabbedActivity", device.Do("tap firstButton"));
                // Single also proves that no other task was added for this organization. The
                // completed task must have left the list the tests open next.
                Assert.True(server.GetReportingTasks(organizationId).Single().Task.Completed);

                // The year before waits for the contributions the entrepreneur promised to pay: one was paid, with
                // its document and date; the other was not.
                var promised = SelfInsuranceTask(MobileSelfInsuranceTaskInfo.TaskStatus.HAS_PROMISES);
                promised.Year = 2023;
                // Both promised contributions are dated in 2023. Their sums equal the fixed 9 119
                // and 36 723, so the paid one is taken off the total in full.
                promised.SelfInsurance.SelfFfoms = new MobilePromisedContribution { Id = Guid.NewGuid(), Date = new DateTime(2023, 3, 1), Type = Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums.MobilePromiseType.SelfFfoms, Year = 2023, Sum = 9119 };
                promised.SelfInsurance.PfrInsuranceFixed = new MobilePromisedContribution { Id = Guid.NewGuid(), Date = new DateTime(2023, 3, 1), Type = Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums.MobilePromiseType.SelfPfrInsuranceFixed, Year = 2023, Sum = 36723 };
                server.AddReportingTask(organizationId, promised);
                AddBankAccount(server, organizationId);
                device.Do("tap rlMorePagesFragment");
                device.Do("tap TasksButton");
                Assert.StartsWith("Screen: SelfInsurancePromisedContributionsWelcomeActivity", device.Do("item RecyclerView 0"));
                device.Do("tap CreatePaymentsButton");
                // Completing with nothing filled in is expected to demand the medical-insurance
                // contribution's document number first.
                Assert.Contains("Укажите номер документа взноса за медицинское страхование", device.Do("tap CompleteButton"));
                // The pension contribution is declared unpaid, while the medical one gets document
                // 12 and yesterday's date. Only the medical one then counts as paid.
                device.Do("tap Я не платил пенсионные взносы");
                device.Do("type documentLabeledEditText 12");
                PickDate(device, "dateLabeledEditText", DateTime.Today.AddDays(-1));
                screen = device.Do("tap CompleteButton");
                Assert.StartsWith("Screen: SelfInsuranceActivity", screen);
                // 42 723 is the 51 842 total less the 9 119 marked paid.
                Assert.Contains("sumTextView MoneyTextView \"42\u2009723,00\u2009₽\"", screen);
            }
        }

        /// <summary>
        /// Once the own requisites are saved in the app (a phone added), the tax office the web set stays, and the
        /// self-insurance task still opens its calculation instead of sending the user to the web for the requisites.
        /// </summary>
        [Fact]
        public void SelfInsuranceTaskStillOpensAfterTheRequisitesAreSavedInTheApp()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "ifns@test.ru");
                // The NORMAL status skips the COVID question, so the first item opens the
                // calculation directly.
                server.AddReportingTask(organizationId, SelfInsuranceTask(MobileSelfInsuranceTaskInfo.TaskStatus.NORMAL));
                LogInToMainScreen(device, "ifns@test.ru");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap RequisitesButton");
                device.Do("menu EditRequisites");
                device.Do("type phoneEditText +7 900 000-00-00");
                Assert.StartsWith("Screen: RequisitesActivity", device.Do("menu actionSave"));
                // The wait lets the requisites save finish before leaving. Otherwise the tasks
                // screen could open against the old data.
                device.Do("wait");
                device.Do("back");
                device.Do("tap TasksButton");

                var screen = device.Do("item RecyclerView 0");
                Assert.StartsWith("Screen: SelfInsuranceActivity \"Страховые взносы\"", screen);
                // The unchanged 51 842 shows that the task still computes the same sum after the
                // requisites were saved in the app.
                Assert.Contains("sumTextView MoneyTextView \"51\u2009842,00\u2009₽\"", screen);
            }
        }

        /// <summary>
        /// From the contributions' income screen the entrepreneur adds a patent (a tax base above 60 000 000 is
        /// refused), edits its tax base and deletes it; the stand-in keeps each change and the income follows it.
        /// </summary>
        [Fact]
        public void PatentsAreAddedEditedAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "patents@test.ru");
                lock (server.State)
                    server.State.Organizations.Find(organizationId).Data.TaxScheme.Patent = true;
                server.AddReportingTask(organizationId, SelfInsuranceTask(MobileSelfInsuranceTaskInfo.TaskStatus.NORMAL));
                OpenTasks(device, "patents@test.ru");
                device.Do("item RecyclerView 0");
                device.Do("tap pfrInsuranceFloatButton");
                device.Do("tap patentQuasiEditLabeledArrowButton");

                device.Do("item includeRecyclerView_rvContainer 0");
                device.Do("tap activityPatentEditing_etqSelectPeriod");
                device.Do("tap 1");
                device.Do("tap 31");
                // Picking days 1 and 31 gives the one-month period January 2024, matching the
                // task's year.
                Assert.Contains("\"01.01.2024 – 31.01.2024\"", device.Do("tap apply_period_button"));
                device.Do("type activityPatentEditing_let_name Розничная торговля");
                device.Do("type activityPatentEditing_let_taxBase 70000000");
                // A tax base of 70 000 000 is above the limit and is refused; the message breaks
                // its line before the number.
                Assert.Contains("\"Налоговая база не может превышать\\n60\u00A0000\u00A0000\"", device.Do("menu menu_save"));
                device.Do("type activityPatentEditing_let_taxBase 600000");
                var screen = device.Do("menu menu_save");
                // A base of 600 000 over the one-month period gives 50 000,00, one twelfth of the
                // base. The next edit to 1 200 000 doubles it to 100 000,00.
                Assert.Contains("labeledEditText LabeledEditText hint=\"Розничная торговля\"\n          - SpecialEditText \"50\u00A0000,00\"", screen);
                Assert.Equal(600000m, server.State.Reporting.PatentsOf(organizationId).Single().TaxBase);

                device.Do("item includeRecyclerView_rvContainer 0");
                device.Do("type activityPatentEditing_let_taxBase 1200000");
                Assert.Contains("\"100\u00A0000,00\"", device.Do("menu menu_save"));

                device.Do("item includeRecyclerView_rvContainer 0");
                device.Do("tap activityNewOrganization_btn_delete");
                screen = device.Do("dialog Удалить");
                Assert.Contains("button_add Button \"Добавить патент\"", screen);
                Assert.Empty(server.State.Reporting.PatentsOf(organizationId));
            }
        }

        /// <summary>
        /// The SZV-M report lists the employees and is sent with the code the SMS brings: a wrong code shows the
        /// error, the right one sends it; the sent report opens in the app's browser and the task is completed.
        /// </summary>
        [Fact]
        public void SzvmIsSentWithTheSmsCode()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "szvm@test.ru");
                // The May task carries the two employees from SzvmTask. The second one has only a
                // surname and a name, hence «Сидорова А.» in the list.
                server.AddReportingTask(organizationId, SzvmTask(5));
                OpenTasks(device, "szvm@test.ru");

                var screen = device.Do("item RecyclerView 0");
                Assert.StartsWith("Screen: SzvmProcessingViewStep1Activity", screen);
                Assert.Contains("textViewFios TextView \"Петров П.П.\\nСидорова А.\"", screen);
                Assert.Contains("phoneLabel TextView", device.Do("tap buttonGo"));
                var code = server.GetSzvmSmsCode(organizationId);
                Assert.Matches("^[0-9]{6}$", code);

                // Whatever the real code is, the typed one must differ from it: 111111 is used
                // when the real code is 000000, and 000000 otherwise.
                screen = device.Do("type editTextSmsCode " + (code == "000000" ? "111111" : "000000"));
                Assert.Contains("viewError TextView", screen);
                Assert.StartsWith("Screen: SzvmProcessingViewStep3Activity", device.Do("type editTextSmsCode " + code));
                screen = device.Do("tap viewGoToReportStatus");
                Assert.Contains("url=\"" + server.BaseUrl + "/Reports/Sent?task=Szvm&year=2024&month=5\"", screen);
                var task = server.GetReportingTasks(organizationId).Single();
                Assert.True(task.Task.Completed);
                Assert.NotNull(task.SentReportUrl);
            }
        }

        /// <summary>
        /// With the cloud signature the SZV-M lists the employees (one without SNILS), starts the sending and asks
        /// for the myDSS app: not installed, the app says so and its help screens tell what to do; installed, the app
        /// opens it, its answer link comes back, and the status moves to sent as the signature goes on. Another
        /// report's sending is cancelled.
        /// </summary>
        [Fact]
        public void SzvmIsSignedInTheDssAppOrCancelled()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organizationId = AddEntrepreneur(server, "dss@test.ru");
                // A cloud signature certificate switches sending to the external confirmation app
                // instead of the SMS code.
                server.SetCertificate(organizationId, MobileCertificateType.Dss);
                server.AddReportingTask(organizationId, SzvmTask(5));
                // Two tasks are added, for May and June. The first is signed; the second is
                // started and then cancelled.
                server.AddReportingTask(organizationId, SzvmTask(6));
                OpenTasks(device, "dss@test.ru");

                var screen = device.Do("item RecyclerView 0");
                // The second employee has no SNILS, so the list marks it as missing but still
                // allows sending.
                Assert.Contains("itemSzvmList_tvPolicyNumber SpecialTextView \"СНИЛС не указан\"", screen);
                screen = device.Do("tap itemSzvmListFooter_btnSend");
                Assert.Contains("dssTitleTextView SpecialTextView \"Подтвердите отправку\"", screen);
                Assert.Contains("\"У вас не установлено приложение myDSS\"", device.Do("tap dssCompleteButton"));
                device.Do("dialog Закрыть");
                device.Do("tap dssNeedHelpButton");
                Assert.Contains("buttonDownloadApplication Button \"Перейти в Play Market\"", device.Do("tap button_no_application"));
                device.Do("back");
                Assert.Contains("label_cert_name SpecialTextView \"Иванов\u00A0Иван\u00A0Иванович\"", device.Do("tap button_no_operation"));
                device.Do("back");
                device.Do("back");

                device.Do("install ru.cryptopro.mydss mydss");
                Assert.Contains("Left the app: android.intent.action.VIEW mydss://start_confirmation?callback=konturelbadss%3A%2F%2Fmydss_callback", device.Do("tap dssCompleteButton"));
                device.Do("link konturelbadss://mydss_callback?mydss_result=success");
                var saga = server.GetDssSagas(organizationId).Single();
                // Each MoveDssSaga advances the saga one step: the first shows the report as being
                // sent, the second as sent. That second step must also complete the May task.
                server.MoveDssSaga(saga.Id);
                WaitFor(device, "\"Отправляем отчёт\"");
                server.MoveDssSaga(saga.Id);
                WaitFor(device, "dssTitleTextView SpecialTextView \"Отчёт отправлен\"");
                Assert.True(server.GetReportingTasks(organizationId).First().Task.Completed);

                device.Do("tap dssCompleteButton");
                device.Do("item RecyclerView 1");
                device.Do("tap itemSzvmListFooter_btnSend");
                Assert.Contains("\"Отмена отправки\"", device.Do("back"));
                Assert.StartsWith("Screen: TasksListActivity", device.Do("dialog Отменить отправку"));
                // The cancelled saga is the last one stored, the June report's. Its step must be
                // Canceled after the cancel dialog returns to the task list.
                Assert.Equal(MobileDssSagaStep.Canceled, server.GetDssSagas(organizationId).Last().Step);
            }
        }

        /// <summary>Touches the item of the list (RecyclerView) that shows the text; returns the screen after it.</summary>
        private static string OpenItem(DeviceRunner.Device device, string screen, string text)
        {
            // The item is picked by the text it shows, not by a fixed index, because rows shift as
            // orders change status or filters apply.
            return device.Do("item RecyclerView " + ItemWith(screen, text));
        }

        /// <summary>Opens the date field's picker and types the date over the one it shows.</summary>
        private static void PickDate(DeviceRunner.Device device, string field, DateTime date)
        {
            var screen = device.Do("tap " + field);
            // The picker's current text is read from the dialog's dump, because the type command
            // needs the old text before the new one.
            var shown = System.Text.RegularExpressions.Regex.Match(screen, "Dialog: DatePickerDialog\n  - EditText \"([0-9.]+)\"").Groups[1].Value;
            device.Do("type " + shown + " " + date.ToString("dd.MM.yyyy"));
            device.Do("dialog positive");
        }

        /// <summary>
        /// Logs in and opens the task list from the "more" page, returning that screen for the
        /// caller to inspect.
        /// </summary>
        private static string OpenTasks(DeviceRunner.Device device, string email)
        {
            LogInToMainScreen(device, email);
            device.Do("tap rlMorePagesFragment");
            return device.Do("tap TasksButton");
        }

        /// <summary>The year 2024's contributions: the fixed sums and 1% of 900 000 above 300 000.</summary>
        private static ReportingTaskSpec SelfInsuranceTask(MobileSelfInsuranceTaskInfo.TaskStatus status)
        {
            // With these values the app's first total is 36 723 + 9 119 + (900 000 − 300 000) × 1%
            // = 51 842, the figure several tests expect.
            return new ReportingTaskSpec
            {
                Kind = ReportingTaskKind.SelfInsurance,
                Year = 2024,
                State = ReportingTaskState.Actual,
                SelfInsurance = new MobileSelfInsuranceTaskInfo
                {
                    Status = status,
                    FixedContributions = new[]
                    {
                        new MobileContributionFixedPayment { Type = Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums.MobileTaxReceiver.Pfr, Sum = 36723 },
                        new MobileContributionFixedPayment { Type = Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums.MobileTaxReceiver.Ffoms, Sum = 9119 }
                    },
                    PfrInsuranceFloatLimit = 257061,
                    AutoYearIncome = 900000,
                    ShowUsnExcessBlock = true
                }
            };
        }

        /// <summary>
        /// Builds a 2024 SZV-M task for the given month with two employees; the second has no
        /// patronymic and no SNILS.
        /// </summary>
        private static ReportingTaskSpec SzvmTask(int month)
        {
            return new ReportingTaskSpec
            {
                Kind = ReportingTaskKind.Szvm,
                Year = 2024,
                Month = month,
                State = ReportingTaskState.Actual,
                Employees = new[]
                {
                    new ReportingEmployee { Surname = "Петров", Name = "Пётр", Patronymic = "Петрович", Snils = "112-233-445 95" },
                    new ReportingEmployee { Surname = "Сидорова", Name = "Анна" }
                }
            };
        }
    }
}
