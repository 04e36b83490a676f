using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using StubServer;
using Xunit;
using static Tests.Device.DocumentsSteps;

namespace Tests.Device
{
    /// <summary>
    /// The dashboard and the documents, from the program's start through the runner against the backend
    /// stand-in: the lists, the editor, the detail, sharing, e-mail and recognition.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class DocumentsTests
    {
        /// <summary>
        /// The dashboard of a new organization is empty; documents, money and a reporting task made on the web reach it
        /// by a pull-to-refresh, and the + menu's entries open their screens (a bill's editor, the other document's
        /// templates).
        /// </summary>
        [Fact]
        public void DashboardShowsDocumentsMoneyAndTasksAfterPullToRefresh()
        {
            // The using block disposes the device when the test ends, so the next test of the
            // serial collection can launch its own.
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "dash@test.ru");
                // device.Screen holds the last dump; the arrow pointing at the + button is the
                // empty dashboard's hint, so finding it proves nothing was there before the web
                // data is added.
                Assert.Contains("have_not_anything_arrow ArrowToFab", device.Screen);
                // The data is written after login, so the app has not synced it yet; only the pull
                // below brings it.
                AddWebData(device.Server, organizationId);

                // Pulling the empty-state arrow starts the refresh; the dump returned is the
                // dashboard after the sync.
                var screen = device.Do("pull have_not_anything_arrow");
                Assert.Contains("text_button_title_text SpecialTextView \"Документы\"", screen);
                // Only the "№15 от" prefix is matched, because today's date follows it.
                Assert.Contains("numberAndDateTextView TextView \"№15 от", screen);
                Assert.Contains("numberAndDateTextView TextView \"№16 от", screen);
                Assert.Contains("Title SpecialTextView \"Остаток по банкам на сегодня\"", screen);
                // The single payment of 12500 on the one bank account gives this balance; the app
                // writes it with a thin space (U+2009) between thousands and a comma before the
                // kopecks, and only that prefix is checked.
                Assert.Contains("SumTextView MoneyTextView \"12\u2009500,00", screen);
                // The title comes from the reporting task of Year 2025 and keeps non-breaking
                // spaces (U+00A0) around the year.
                Assert.Contains("title TextView \"Декларация по УСН за\u00a02025\u00a0год\"", screen);
                // Once anything is on the dashboard the empty-state arrow is gone.
                Assert.DoesNotContain("have_not_anything_arrow", screen);
                device.Do("tap FloatActionButton2");
                // The bill entry opens the editor for a new bill at once, while the other-document
                // entry below first asks for a template.
                Assert.StartsWith("Screen: EditDocumentActivity \"Новый счёт\"", device.Do("tap bill_clickable_fab"));
                device.Do("back");
                device.Do("tap FloatActionButton2");
                screen = device.Do("tap other_doc_clickable_fab");
                // Matching the whole dialog block checks the three template titles and their
                // order, not just their presence.
                Assert.Contains("Dialog: AlertDialog\n  - TextView \"Шаблон\"\n  - TextView \"Доверенность\"\n  - TextView \"Спецификация\"", screen);
            }
        }

        /// <summary>
        /// Documents made on the web come by sync into the outgoing and incoming tabs; a search by the contractor's
        /// name and the filter screen (type, contractor, period) narrow the list; in the selection two documents of
        /// different contractors cannot be shared together, two of one contractor are shared, then deleted (the
        /// stand-in marks them deleted).
        /// </summary>
        [Fact]
        public void DocumentListsAreSearchedFilteredSharedAndDeletedBySelection()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "lists@test.ru");
                // As on the dashboard, the documents are added after login and come in with the
                // pull below.
                AddListsData(device.Server, organizationId);
                device.Do("pull have_not_anything_arrow");

                var screen = device.Do("tap rlListDocumentsFragment");
                // Three outgoing documents show: bills 15 and 16 and act 3; the incoming bill is
                // kept for the other tab.
                Assert.Contains("baseListView RecyclerView (3 items)", screen);
                device.Do("tap Входящие");
                // The incoming tab is pulled from its empty-state text; after that sync it shows
                // incoming bill А-1.
                screen = device.Do("pull noItemsTextView");
                Assert.Contains("numberAndDateTextView TextView \"№А-1 от", screen);
                device.Do("tap Исходящие");

                device.Do("menu search");
                // The search text is part of the first contractor's name, so the two documents of
                // that contractor (bill 15 and act 3) stay and the second contractor's bill 16
                // goes.
                device.Do("type search Ромашка");
                screen = device.Do("wait");
                Assert.Contains("baseListView RecyclerView (2 items)", screen);
                Assert.DoesNotContain("ИП Лютиков", screen);
                device.Do("back");

                screen = device.Do("menu filterItem");
                // The documents filter shows neither the money-form chips nor the bank-account
                // chips.
                Assert.DoesNotContain("money_form_chips", screen);
                Assert.DoesNotContain("bank_account_chips", screen);
                // Type bills, the second contractor of the picker list and the period today leave
                // only bill 15: act 3 is dropped by type and by its date last month, bill 16 by
                // its contractor.
                device.Do("tap счета");
                device.Do("tap Выбрать...");
                device.Do("item selectComboboxItemRecyclerView 1");
                device.Do("tap Сегодня");
                screen = device.Do("tap apply_filters");
                Assert.Contains("baseListView RecyclerView (1 items)", screen);
                Assert.Contains("numberAndDateTextView TextView \"№15 от", screen);
                device.Do("menu filterItem");
                // Resetting the filter brings back all three rows for the selection steps below.
                device.Do("menu menu_reset");

                // Rows here are bill 16 first, then bill 15 and act 3 (the rows deleted further
                // down are 15 and 3); rows 0 and 2 are therefore of different contractors and
                // sharing is disabled.
                device.Do("menu btnMultiselect");
                device.Do("item baseListView 0");
                screen = device.Do("item baseListView 2");
                Assert.Contains("Action mode: \"Выбрано 2\"\nMenu: multiselect_menu_share \"\" disabled", screen);
                // Tapping row 0 again deselects it and row 1 selects bill 15, so bill 15 and act
                // 3, both of the first contractor, are selected and both share and delete are
                // offered.
                device.Do("item baseListView 0");
                screen = device.Do("item baseListView 1");
                Assert.Contains("Menu: multiselect_menu_share \"\", multiselect_menu_delete", screen);
                // The share screen's title counts the two selected documents.
                Assert.StartsWith("Screen: DocumentShareActivity \"2 документа\"", device.Do("menu multiselect_menu_share"));
                device.Do("back");

                // Back from sharing ends the selection mode, so it is turned on again before rows
                // 1 and 2 are chosen for deletion.
                device.Do("menu btnMultiselect");
                device.Do("item baseListView 1");
                device.Do("item baseListView 2");
                Assert.Contains("- SpecialTextView \"Удалить 2 документа?\"", device.Do("menu multiselect_menu_delete"));
                screen = device.Do("dialog Удалить");
                device.Do("wait");

                // Only bill 16 is left in the list.
                Assert.Contains("baseListView RecyclerView (1 items)", screen);
                lock (device.Server.State)
                    Assert.Equal(new[] { "15", "3" }, device.Server.State.Entities.Documents.All(organizationId).Where(x => x.Deleted).Select(x => x.Number).OrderBy(x => x));
            }
        }

        /// <summary>
        /// A bill with two items, a deadline and a photo, an act, a contract, an other document from a template and a
        /// UPD are created and reach the stand-in; the mistakes the editor checks (no deadline days, no number) are shown;
        /// unpaid, a sixth document is refused, and once billing is paid it is made, where a used number is refused; the
        /// first bill is edited.
        /// </summary>
        [Fact]
        public void DocumentsAreCreatedUpToTheFreeLimitThenAfterPayingAndEdited()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                // The account starts unpaid; documents are added until the tariff gate refuses
                // one.
                var organizationId = LogInToDashboard(device, "docs@test.ru");
                device.Do("tap FloatActionButton2");
                device.Do("tap bill_clickable_fab");
                AddItem(device, "Консультация", "2", "час", "1500");
                var screen = AddItem(device, "Договор поставки", "1", "шт", "2000");
                // The total is 2 × 1500 + 1 × 2000 = 5000, shown with a thin space as 5 000,00.
                Assert.Contains("value_text MoneyTextView \"5\u2009000,00", screen);
                device.Do("tap edit_document_deadline_switch");
                // Turning the payment deadline on without a number of working days blocks saving
                // with this message.
                Assert.Contains("\"Укажите количество рабочих дней или отключите срок оплаты\"", device.Do("menu menu_save"));
                device.Do("tap edit_document_deadline");
                device.Do("type deadlineLabeledNumberEditText 10");
                // This saves the deadline of 10 days and returns to the bill editor.
                device.Do("menu saveNavigation");
                device.Do("tap edit_document_attach_image_button");
                device.Do("tap gallery_button");
                // The picked photo appears in the editor as an AsyncImageView and later as the
                // bill's one DocumentImage.
                Assert.Contains("- AsyncImageView", device.Do("pick"));
                // Typing nothing after the field name clears the number, which the editor refuses
                // on save.
                device.Do("type edit_document_number ");
                Assert.Contains("errorlist_error_text TextView \"Укажите номер документа\"", device.Do("menu menu_save"));
                device.Do("type edit_document_number 1");
                // With number 1 the bill saves and its detail opens; back returns to the dashboard
                // for the next entry.
                Assert.StartsWith("Screen: DetailDocumentActivity", device.Do("menu menu_save"));
                device.Do("back");

                // Act, contract and UPD are saved straight from their editors with whatever the
                // editor fills in by default.
                foreach (var fab in new[] { "act_clickable_fab", "contract_clickable_fab", "simplified_document_clickable_fab" })
                {
                    device.Do("tap FloatActionButton2");
                    device.Do("tap " + fab);
                    Assert.StartsWith("Screen: DetailDocumentActivity", device.Do("menu menu_save"));
                    device.Do("back");
                }
                device.Do("tap FloatActionButton2");
                device.Do("tap other_doc_clickable_fab");
                device.Do("dialog Доверенность");
                // The field is addressed by its label in quotes; its value is stored in the
                // placeholder named without the space, checked at the end.
                device.Do("type \"Доверенное лицо\" Иванов Иван");
                Assert.StartsWith("Screen: DetailDocumentActivity", device.Do("menu menu_save"));
                device.Do("back");

                // Bill, act, contract, UPD and the power of attorney make five documents; the
                // sixth, another bill, is refused while billing is unpaid.
                device.Do("tap FloatActionButton2");
                screen = device.Do("tap bill_clickable_fab");
                Assert.Contains("Оплатите тариф «Бизнес» или «Премиум»", screen);
                device.Do("dialog positive");

                device.Server.SetBilling(organizationId, true, MobileTariffLevel.Business, DateTime.Today.AddYears(1));
                device.Do("pull documents");
                device.Do("tap FloatActionButton2");
                device.Do("tap bill_clickable_fab");
                AddItem(device, "Монтаж", "1", "шт", "900");
                device.Do("type edit_document_number 1");
                // Number 1 is taken by this year's first bill, so the same number is refused; 2 is
                // free.
                Assert.Contains("\"Счёт с таким номером в этом году уже создан\"", device.Do("menu menu_save"));
                device.Do("type edit_document_number 2");
                Assert.StartsWith("Screen: DetailDocumentActivity", device.Do("menu menu_save"));
                device.Do("back");

                device.Do("tap rlListDocumentsFragment");
                // The sixth row of the list is the first bill, which the comment check on bill
                // number 1 below confirms.
                device.Do("item baseListView 5");
                device.Do("menu actionEdit");
                device.Do("type edit_document_comment Оплата в течение 10 дней");
                Assert.StartsWith("Screen: DetailDocumentActivity", device.Do("menu menu_save"));
                device.Do("wait");

                lock (device.Server.State)
                {
                    var documents = device.Server.State.Entities.Documents.All(organizationId).ToArray();
                    // Ordering by Created gives the creation order of all six documents, the paid
                    // bill last.
                    Assert.Equal(
                        new[] { MobileDocumentType.Bill, MobileDocumentType.Act, MobileDocumentType.Contract, MobileDocumentType.SimplifiedDocument, MobileDocumentType.OtherDocuments, MobileDocumentType.Bill },
                        documents.OrderBy(x => x.Created).Select(x => x.Type));
                    var bill = documents.Single(x => x.Type == MobileDocumentType.Bill && x.Number == "1");
                    Assert.Equal("Оплата в течение 10 дней", bill.Comment);
                    // The deadline of 10 working days is stored as the bill's ExpirationDate.
                    Assert.NotNull(bill.ExpirationDate);
                    Assert.Single(bill.DocumentImages);
                    // Items are compared in Position order, so their order in the editor is kept
                    // as well as their names.
                    Assert.Equal(new[] { "Консультация", "Договор поставки" }, device.Server.State.Entities.DocumentItems.All(organizationId).Where(x => x.DocumentId == bill.Id).OrderBy(x => x.Position).Select(x => x.ProductName));
                    Assert.Equal("Иванов Иван", documents.Single(x => x.Type == MobileDocumentType.OtherDocuments).CustomPlaceholders.Single(x => x.Name == "ДоверенноеЛицо").Value);
                }
            }
        }

        /// <summary>
        /// A contractor made by hand from the bill editor's contractor picker (its card opens on saving) is found
        /// back on the picker and picked into the bill, which reaches the stand-in with it.
        /// </summary>
        [Fact]
        public void ContractorMadeFromThePickerIsPickedIntoTheBill()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "picker@test.ru");
                device.Do("tap FloatActionButton2");
                device.Do("tap bill_clickable_fab");
                device.Do("tap edit_document_contractor");
                // The picker's + button offers to make a contractor by hand.
                device.Do("tap StaticFab");
                device.Do("tap create_manually_button");
                device.Do("type nameLabeledEditText ООО Гербера");
                // Saving the new contractor opens its card; back returns to the picker, not to the
                // bill.
                Assert.StartsWith("Screen: DetailContractorActivity \"ООО Гербера\"", device.Do("menu save"));
                device.Do("back");
                // Searching by part of the name narrows the picker to the new contractor, which
                // row 0 picks into the bill's contractor field.
                device.Do("type \"Название или ИНН\" Гербера");
                device.Do("wait");
                var screen = device.Do("item selectComboboxItemRecyclerView 0");
                Assert.Contains("- SpecialEditText \"ООО Гербера\"", screen);
                // The item of 3 × 2450 is needed because a bill with no items would not be saved.
                AddItem(device, "Ремонт кровли", "3", "шт", "2450");
                // The saved bill's detail shows the picked contractor's name.
                Assert.Contains("captionTextView TextView \"ООО Гербера\"", device.Do("menu menu_save"));
                device.Do("wait");

                lock (device.Server.State)
                {
                    var contractor = device.Server.State.Entities.Contractors.All(organizationId).Single();
                    // The bill's ContractorId is the id of that single contractor, so the app sent
                    // the picked contractor and not a copy.
                    Assert.Equal(contractor.Id, device.Server.State.Entities.Documents.All(organizationId).Single().ContractorId);
                }
            }
        }

        /// <summary>
        /// A bill's detail changes its status, previews its page and has an act made on it with its items; the act
        /// is duplicated (the copy takes the next number; the act's own is refused) and the copy is deleted; the stand-in holds each change.
        /// </summary>
        [Fact]
        public void BillChangesStatusPreviewsAndHasAnActMadeOnItWhichIsDuplicatedAndDeleted()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "detail@test.ru");
                // CreateBill leaves the app on the detail of bill №1 with two items.
                CreateBill(device);
                device.Do("tap statusButton");
                var screen = device.Do("item listViewMain 2");
                Assert.Contains("captionTextView TextView \"Отправлен\"", screen);

                // Tapping the page image opens the preview titled by the bill's name and number.
                screen = device.Do("tap docPreviewImageSwitcher");
                Assert.StartsWith("Screen: DocumentPreviewActivity \"Счёт №1\"", screen);
                Assert.Contains("touchImageView TouchImageView", screen);
                device.Do("back");

                device.Do("tap createBaseOnButton");
                // An act made on the bill opens in the editor with the bill's items; saved, it
                // becomes act №1.
                screen = device.Do("dialog Акт");
                Assert.StartsWith("Screen: EditDocumentActivity \"Новый акт\"", screen);
                Assert.Contains("Caption TextView \"Консультация\"", screen);
                Assert.Contains("title TextView \"Акт №1\"", device.Do("menu menu_save"));

                // A second act made on the same bill: the editor offers number 2, and the screen
                // still shows the bill's second item.
                device.Do("tap createBaseOnButton");
                screen = device.Do("dialog Акт");
                Assert.StartsWith("Screen: EditDocumentActivity \"Новый акт\"", screen);
                Assert.Contains("Caption TextView \"Договор поставки\"", screen);
                Assert.Contains("edit_document_number LabeledEditText\n    - SpecialEditText \"2\"", screen);
                device.Do("type edit_document_number 1");
                // Number 1 is already used by this year's first act, so it is refused before 2 is
                // accepted.
                Assert.Contains("\"Акт с таким номером в этом году уже создан\"", device.Do("menu menu_save"));
                device.Do("type edit_document_number 2");
                Assert.Contains("title TextView \"Акт №2\"", device.Do("menu menu_save"));
                device.Do("wait");

                // The delete button on act №2's detail removes it after the dialog is confirmed.
                device.Do("tap deleteButton");
                device.Do("dialog Удалить");
                device.Do("wait");
                // The list keeps bill №1 and act №1; act №2 is gone.
                Assert.Contains("baseListView RecyclerView (2 items)", device.Do("tap rlListDocumentsFragment"));

                lock (device.Server.State)
                {
                    var documents = device.Server.State.Entities.Documents.All(organizationId).ToArray();
                    Assert.Equal(MobileDocumentStatus.Sent, documents.Single(x => x.Number == "1" && x.Type == MobileDocumentType.Bill).Status);
                    Assert.True(documents.Single(x => x.Type == MobileDocumentType.Act && x.Number == "2").Deleted);
                    var act = documents.Single(x => x.Type == MobileDocumentType.Act && x.Number == "1");
                    // Act №1 holds both items copied from the bill.
                    Assert.Equal(2, device.Server.State.Entities.DocumentItems.All(organizationId).Count(x => x.DocumentId == act.Id));
                }
            }
        }

        /// <summary>
        /// A bill of an organization with its name, a bank account and an uploaded stamp is shared as a link without
        /// and with a QR code, as a PDF without the stamp and as a DOCX with it: each leaves the app in a chooser, the link
        /// names what the stand-in keeps, the DOCX handed over is the one printed with the stamp.
        /// </summary>
        [Fact]
        public void BillIsSharedAsLinkWithAndWithoutQrAndAsPdfAndDocx()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "share@test.ru");
                lock (device.Server.State)
                {
                    var organization = device.Server.State.Organizations.Find(organizationId).Data;
                    organization.Surname = "Петров";
                    organization.Name = "Пётр";
                    organization.Patronymic = "Петрович";
                    PaymentsReportingSteps.AddBankAccount(device.Server, organizationId);
                }
                device.Server.SetStampAndSignature(organizationId, true);
                device.Do("pull have_not_anything_arrow");
                CreateBill(device);

                var screen = device.Do("tap shareFAB");
                // Both switches start unchecked, shown as "[ ]".
                Assert.Contains("with_qr_code_switch SwitchCompat \"С QR-кодом\" [ ]\n", screen);
                Assert.Contains("with_stamps_and_signs_switch SwitchCompat \"С печатью и подписью\" [ ]", screen);
                screen = device.Do("tap button_send_via_link");
                // With the QR switch off the link leaves the app in the system chooser as plain
                // text whose subject starts with the bill's title.
                Assert.Contains("Left the app: chooser \"Отправить\": android.intent.action.SEND text/plain subject=\"Счёт №1 от", screen);
                device.Do("tap with_qr_code_switch");
                screen = device.Do("tap button_send_via_link");
                // The link token is the 32 characters after "/Share/", which is 7 characters long.
                var link = screen.Substring(screen.IndexOf("/Share/", StringComparison.Ordinal) + 7, 32);
                lock (device.Server.State)
                    Assert.Equal(new[] { false, true }, device.Server.State.Documents.SharedLinks.Values.Select(x => x.WithQrCode));
                // The token read from the screen names the second link, the one with the QR code.
                Assert.True(device.Server.State.Documents.SharedLinks[link].WithQrCode);

                screen = device.Do("tap button_send_via_pdf");
                Assert.Contains("android.intent.action.SEND application/pdf subject=\"Счёт №1 от", screen);
                // The PDF's file name is the bill's title with underscores for spaces.
                Assert.Contains(" file \"Счёт_№1_от_", screen);
                // The stamp switch is turned on here, and the QR switch is still on from the link
                // step above.
                device.Do("tap with_stamps_and_signs_switch");
                screen = device.Do("tap button_send_via_doc");
                Assert.Contains("android.intent.action.SEND application/vnd.openxmlformats-officedocument.wordprocessingml.document", screen);
                // The docx handed to the chooser is the only one under the device's data
                // directory.
                var docx = System.IO.Directory.GetFiles(device.DataDirectory, "*.docx", System.IO.SearchOption.AllDirectories).Single();
                using (var zip = System.IO.Compression.ZipFile.OpenRead(docx))
                using (var reader = new System.IO.StreamReader(zip.GetEntry("word/document.xml").Open()))
                    Assert.Contains("С печатью и подписью, с QR-кодом", reader.ReadToEnd());
            }
        }

        /// <summary>
        /// A bill is e-mailed from its share screen: the recipient editor refuses a bad address, the letter without a
        /// subject is not sent, then it goes; the stand-in holds the letter with the bill printed as its attachment.
        /// </summary>
        [Fact]
        public void BillIsEmailedAfterTheRecipientAndSubjectAreCorrected()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "mail@test.ru");
                CreateBill(device);
                device.Do("tap shareFAB");
                var screen = device.Do("tap button_send_via_email");
                // The subject is filled in with the bill's title before anything is typed.
                Assert.Contains("sendViaEmailSubjectLabeledEditText LabeledEditText hint=\"Тема письма\"\n    - SpecialEditText \"Счёт №1 от", screen);

                device.Do("tap sendViaEmailAddRecipientFakeButton");
                device.Do("type email_labeled_edittext client@");
                // An address with nothing after "@" is refused by the recipient editor with this
                // error.
                Assert.Contains("error=\"Проверьте, что ввели почту правильно\"", device.Do("menu item_select"));
                device.Do("type email_labeled_edittext client@romashka.ru");
                screen = device.Do("menu item_select");
                // The corrected address appears as the recipient on the letter screen.
                Assert.Contains("RecipientValue SpecialEditText \"client@romashka.ru\"", screen);

                device.Do("type sendViaEmailSubjectLabeledEditText ");
                screen = device.Do("tap sendViaEmailSendButton");
                Assert.Contains("sendViaEmailSubjectLabeledEditText LabeledEditText hint=\"Тема письма\" error=", screen);
                Assert.Empty(device.Server.GetSentLetters(organizationId));
                device.Do("type sendViaEmailSubjectLabeledEditText Счёт за консультации");
                device.Do("tap sendViaEmailSendButton");
                // The screen is waited on twice before the sent message is checked.
                device.Do("wait");
                screen = device.Do("wait");

                Assert.Contains("- SpecialTextView \"Документ отправлен\"", screen);
                var letter = Assert.Single(device.Server.GetSentLetters(organizationId));
                Assert.Equal("client@romashka.ru", letter.Request.RecipientEmail);
                Assert.Equal("Счёт за консультации", letter.Request.Subject);
                // The attachment's name has a space after "№", unlike the app's own titles.
                Assert.StartsWith("Счёт № 1 от ", Assert.Single(letter.Attachments));
            }
        }

        /// <summary>
        /// An incoming bill from two photos (one from the gallery, one from the camera) is recognized while the
        /// incoming tab shows it in progress; its result comes by sync, opens in the editor and is saved (the
        /// recognition completes on the stand-in); another recognition is cancelled from the list.
        /// </summary>
        [Fact]
        public void RecognizedIncomingBillIsAcceptedIntoTheEditorAndAnotherIsCancelled()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "scan@test.ru");
                // StartRecognition sends two images; closing its notice shows the incoming list
                // with the recognition in progress.
                StartRecognition(device);
                var screen = device.Do("dialog Закрыть");
                Assert.Contains("statusTextView TextView \"Идёт распознавание\"", screen);
                var recognition = Assert.Single(device.Server.GetRecognitions(organizationId));
                Assert.Equal(2, recognition.Images);

                Assert.True(device.Server.RecognizeDocument(recognition.Id, new RecognizedData
                {
                    Document = new MobileDocument { Number = "А-17", Date = DateTime.Today.AddDays(-2) },
                    Items = new[] { new MobileDocumentItem { ProductName = "Бумага", UnitName = "пач", Quantity = 3, Price = 400 } }
                }));
                // The pull brings the result, and the row now waits to be added.
                screen = device.Do("pull baseListView");
                Assert.Contains("statusTextView TextView \"Ждёт добавления\"", screen);
                screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: EditDocumentActivity \"Входящий счёт\"", screen);
                Assert.Contains("- SpecialEditText \"А-17\"", screen);
                Assert.Contains("Caption TextView \"Бумага\"", screen);
                screen = device.Do("menu menu_save");
                Assert.Contains("numberAndDateTextView TextView \"№А-17", screen);
                device.Do("wait");

                // The second recognition is opened from its row while still in progress, then
                // cancelled and confirmed.
                StartRecognition(device);
                device.Do("dialog Закрыть");
                screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: DocumentRecognitionActivity \"Входящий счёт распознаётся\"", screen);
                device.Do("tap cancelButton");
                screen = device.Do("dialog positive");
                Assert.DoesNotContain("Идёт распознавание", screen);
                device.Do("wait");

                // Recognitions come back in the order started: the accepted one ended with
                // Success, the cancelled one with Cancel.
                var recognitions = device.Server.GetRecognitions(organizationId);
                Assert.Equal(MobileDocumentRecognitionResultState.Success, recognitions[0].ResultState);
                Assert.True(recognitions[0].Ended);
                Assert.Equal(MobileDocumentRecognitionResultState.Cancel, recognitions[1].ResultState);
                Assert.True(recognitions[1].Ended);
            }
        }

        /// <summary>
        /// The incoming tab's act entry opens the recognition offer (not the outgoing act's editor); a photo sent
        /// from it is recognized as an incoming act, which opens in the editor as one and is saved as one; its detail opens.
        /// </summary>
        [Fact]
        public void IncomingActEntryRecognizesAPhotoIntoAnIncomingAct()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "scan-act@test.ru");
                device.Do("tap rlListDocumentsFragment");
                device.Do("tap Входящие");
                device.Do("tap FloatActionButton");
                // In the incoming tab the act block opens the recognition offer, not an editor.
                Assert.StartsWith("Screen: DocumentRecognitionOfferActivity", device.Do("tap ActClickableBlock"));
                device.Do("tap SelectFilesButton");
                device.Do("tap gallery_button");
                device.Do("pick");
                // One photo is enough here, unlike the two StartRecognition sends.
                device.Do("menu recognize");
                device.Do("dialog Закрыть");
                var recognition = Assert.Single(device.Server.GetRecognitions(organizationId));
                // The recognition is of type IncomingAct because it was started from the act
                // block.
                Assert.Equal(MobileDocumentType.IncomingAct, recognition.DocumentType);

                Assert.True(device.Server.RecognizeDocument(recognition.Id, new RecognizedData
                {
                    Document = new MobileDocument { Number = "В-5", Date = DateTime.Today.AddDays(-1) },
                    Items = new[] { new MobileDocumentItem { ProductName = "Уборка", UnitName = "усл", Quantity = 1, Price = 2500 } }
                }));
                device.Do("pull baseListView");
                var screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: EditDocumentActivity \"Входящий акт\"", screen);
                Assert.Contains("Caption TextView \"Уборка\"", screen);
                screen = device.Do("menu menu_save");
                // The saved row is named as an incoming act, not as a bill.
                Assert.Contains("nameTextView TextView \"Входящий акт\"", screen);
                device.Do("wait");
                screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: DetailDocumentActivity", screen);
                Assert.Contains("title TextView \"Входящий акт №В-5\"", screen);

                lock (device.Server.State)
                {
                    var act = Assert.Single(device.Server.State.Entities.Documents.All(organizationId));
                    Assert.Equal(MobileDocumentType.IncomingAct, act.Type);
                    Assert.Equal("В-5", act.Number);
                }
            }
        }

        /// <summary>
        /// The notice of the first recognition is the account's own: after another account logs in on the same phone
        /// and sees its notice, the first account, logged in again, is not shown it a second time.
        /// </summary>
        [Fact]
        public void RecognitionNoticeSeenByOneAccountIsNotShownAgainAfterAnotherAccountSawIt()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                // The first account sees its notice on its first recognition and closes it, then
                // logs out.
                LogInToDashboard(device, "scan-first@test.ru");
                StartRecognition(device);
                device.Do("dialog Закрыть");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap ExitButton");

                // The second account is logged in by hand and takes the first-run steps itself
                // rather than through LogInToDashboard.
                Steps.AddAccount(device.Server, "scan-second@test.ru");
                Steps.LogIn(device, "scan-second@test.ru");
                device.Do("tap skipStepButton");
                device.Do("tap FirstLoginComplete_NextButton");
                device.Do("wait");
                StartRecognition(device);
                // The second account is shown the notice, since it has not seen it before.
                Assert.Contains("\"Документ распознаётся\"", device.Screen);
                device.Do("dialog Закрыть");
                device.Do("tap rlMorePagesFragment");
                device.Do("tap ExitButton");

                // Logging back in, the first account goes straight to the main screen without the
                // first-run steps.
                Assert.StartsWith("Screen: MainPageTabbedActivity", Steps.LogIn(device, "scan-first@test.ru"));
                device.Do("wait");
                // StartRecognition ends on the documents tab; with no notice shown there is no
                // dialog to close.
                StartRecognition(device);

                Assert.StartsWith("Screen: MainPageTabbedActivity \"Документы\"", device.Screen);
                Assert.DoesNotContain("Документ распознаётся", device.Screen);
            }
        }

        /// <summary>
        /// From any tab: the incoming tab, the + button, the bill block of the offer, a gallery
        /// photo, then a second photo from the image slot at index 1, then recognize. The caller
        /// deals with the notice that may follow.
        /// </summary>
        private static void StartRecognition(DeviceRunner.Device device)
        {
            device.Do("tap rlListDocumentsFragment");
            device.Do("tap Входящие");
            device.Do("tap FloatActionButton");
            device.Do("tap BillClickableBlock");
            device.Do("tap SelectFilesButton");
            device.Do("tap gallery_button");
            device.Do("pick");
            device.Do("item RecognitionImages 1");
            device.Do("tap imageView");
            device.Do("pick");
            device.Do("menu recognize");
        }
    
        /// <summary>What the web made for the organization: two bills, a bank account with yesterday's income on it, and a tax return task.</summary>
        private static void AddWebData(BackendServer server, Guid organizationId)
        {
            lock (server.State)
            {
                var entities = server.State.Entities;
                var account = PaymentsReportingSteps.AddBankAccount(server, organizationId);
                // One payment of 12500 dated yesterday on that bank account gives the dashboard's
                // balance of 12 500,00.
                entities.KdrLines.Save(organizationId, new MobilePayment
                {
                    Id = Guid.NewGuid(), OrganizationId = organizationId, BankAccountId = account, FormOfMoney = MobileFormOfMoney.Bank,
                    IsCredit = false, Date = DateTime.Today.AddDays(-1), Sum = 12500, Description = "Оплата по счёту"
                });
                foreach (var number in new[] { "15", "16" })
                {
                    // Each bill is a draft with empty placeholder and image arrays and one item of
                    // 1 × 1000.
                    var document = new MobileDocument { Id = Guid.NewGuid(), Number = number, Date = DateTime.Today, Type = MobileDocumentType.Bill, Status = MobileDocumentStatus.Draft, WithFacture = true, CustomPlaceholders = new MobileCustomPlaceholder[0], DocumentImages = new Guid[0] };
                    entities.SaveDocument(organizationId, document, new[] { new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = "Услуги", UnitName = "шт", Quantity = 1, Price = 1000, Sum = 1000 } });
                }
            }
            // A task of Year 2025 gives the dashboard title checked in the first test.
            server.AddReportingTask(organizationId, new ReportingTaskSpec { Kind = ReportingTaskKind.Other, Year = 2025, State = ReportingTaskState.Actual });
        }
    
        /// <summary>Documents made on the web: three outgoing ones of two contractors (one last month) and an incoming bill.</summary>
        private static void AddListsData(BackendServer server, Guid organizationId)
        {
            // The contractors are added before the lock is taken here, since AddContractor takes
            // it itself.
            var romashka = AddContractor(server, organizationId, "ООО Ромашка", "buh@romashka.ru");
            var lyutik = AddContractor(server, organizationId, "ИП Лютиков");
            lock (server.State)
            {
                void Add(MobileDocumentType type, string number, Guid contractorId, DateTime date, string item)
                {
                    // The incoming bill gets no status; every other type gets its default status
                    // from GetDefaultStatus.
                    var document = new MobileDocument { Id = Guid.NewGuid(), Number = number, Date = date, Type = type, ContractorId = contractorId, Status = type == MobileDocumentType.IncomingBill ? null : type.GetDefaultStatus(), WithFacture = true, CustomPlaceholders = new MobileCustomPlaceholder[0], DocumentImages = new Guid[0] };
                    // Each document gets one item of 2 × 700 = 1400.
                    server.State.Entities.SaveDocument(organizationId, document, new[] { new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = item, UnitName = "шт", Quantity = 2, Price = 700, Sum = 1400 } });
                }
                Add(MobileDocumentType.Bill, "15", romashka, DateTime.Today, "Доставка");
                Add(MobileDocumentType.Bill, "16", lyutik, DateTime.Today, "Монтаж");
                // The act dated last month is the one the period filter of today leaves out.
                Add(MobileDocumentType.Act, "3", romashka, DateTime.Today.AddMonths(-1), "Доставка");
                Add(MobileDocumentType.IncomingBill, "А-1", lyutik, DateTime.Today, "Аренда");
            }
        }
    }
}
