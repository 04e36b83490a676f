using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using StubServer;
using Xunit;
using static Tests.Device.DocumentsSteps;

namespace Tests.Device
{
    /// <summary>
    /// The dashboard and the documents (J12–J18), from the program's start through the runner against the backend
    /// stand-in: the lists, the editor, the detail, sharing, e-mail and recognition.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class DocumentsTests
    {
        /// <summary>
        /// J12: the dashboard of a new organization is empty; documents, money and a reporting task made on the web reach it
        /// by a pull-to-refresh, and the + menu's entries open their screens (a bill's editor, the other document's
        /// templates).
        /// </summary>
        [Fact]
        public void DashboardShowsDocumentsMoneyAndTasksAfterPullToRefresh()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "dash@test.ru");
                Assert.Contains("have_not_anything_arrow ArrowToFab", device.Screen);
                AddWebData(device.Server, organizationId);

                var screen = device.Do("pull have_not_anything_arrow");
                System.IO.File.WriteAllText("/tmp/w9out/t.txt", screen);

                Assert.Contains("text_button_title_text SpecialTextView \"Документы\"", screen);
                Assert.Contains("numberAndDateTextView TextView \"№15 от", screen);
                Assert.Contains("numberAndDateTextView TextView \"№16 от", screen);
                Assert.Contains("Title SpecialTextView \"Остаток по банкам на сегодня\"", screen);
                Assert.Contains("SumTextView MoneyTextView \"12\u2009500,00", screen);
                Assert.Contains("title TextView \"Декларация по УСН за 2025 год", screen);
                Assert.DoesNotContain("have_not_anything_arrow", screen);
                device.Do("tap FloatActionButton2");
                Assert.StartsWith("Screen: EditDocumentActivity \"Новый счёт\"", device.Do("tap bill_clickable_fab"));
                device.Do("back");
                device.Do("tap FloatActionButton2");
                screen = device.Do("tap other_doc_clickable_fab");
                Assert.Contains("Dialog: AlertDialog\n  - TextView \"Шаблон\"\n  - TextView \"Доверенность\"\n  - TextView \"Спецификация\"", screen);
            }
        }

        /// <summary>
        /// J18: an incoming bill from two photos (one from the gallery, one from the camera) is recognized while the
        /// incoming tab shows it in progress; its result comes by sync, opens in the editor and is saved (the
        /// recognition completes on the stand-in); another recognition is cancelled from the list.
        /// </summary>
        [Fact]
        public void RecognizedIncomingBillIsAcceptedIntoTheEditorAndAnotherIsCancelled()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var organizationId = LogInToDashboard(device, "scan@test.ru");
                StartRecognition(device);
                var screen = device.Do("dialog Закрыть");
                System.IO.File.WriteAllText("/tmp/w9out/t.txt", screen);
                Assert.Contains("statusTextView TextView \"Идёт распознавание\"", screen);
                var recognition = Assert.Single(device.Server.GetRecognitions(organizationId));
                Assert.Equal(2, recognition.Images);

                Assert.True(device.Server.RecognizeDocument(recognition.Id, new RecognizedData
                {
                    Document = new MobileDocument { Number = "А-17", Date = DateTime.Today.AddDays(-2) },
                    Items = new[] { new MobileDocumentItem { ProductName = "Бумага", UnitName = "пач", Quantity = 3, Price = 400 } }
                }));
                screen = device.Do("pull baseListView");
                Assert.Contains("statusTextView TextView \"Ждёт добавления\"", screen);
                screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: EditDocumentActivity \"Входящий счёт\"", screen);
                Assert.Contains("- SpecialEditText \"А-17\"", screen);
                Assert.Contains("Caption TextView \"Бумага\"", screen);
                screen = device.Do("menu menu_save");
                Assert.Contains("numberAndDateTextView TextView \"№А-17", screen);
                device.Do("wait");

                StartRecognition(device);
                device.Do("dialog Закрыть");
                screen = device.Do("item baseListView 0");
                Assert.StartsWith("Screen: DocumentRecognitionActivity \"Входящий счёт распознаётся\"", screen);
                device.Do("tap cancelButton");
                screen = device.Do("dialog positive");
                Assert.DoesNotContain("Идёт распознавание", screen);
                device.Do("wait");

                var recognitions = device.Server.GetRecognitions(organizationId);
                Assert.Equal(MobileDocumentRecognitionResultState.Success, recognitions[0].ResultState);
                Assert.True(recognitions[0].Ended);
                Assert.Equal(MobileDocumentRecognitionResultState.Cancel, recognitions[1].ResultState);
                Assert.True(recognitions[1].Ended);
            }
        }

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
                var account = new MobileBankAccount
                {
                    Id = Guid.NewGuid(), OrganizationId = organizationId, IsDefault = true, CurrencyCharCode = "RUB",
                    Account = new MobileAccountInfo { Account = "40802810900000000001", BankInfo = new MobileBankInfo { Bik = "044525225", Name = "Банк" } }
                };
                entities.BankAccounts.Save(organizationId, account);
                entities.KdrLines.Save(organizationId, new MobilePayment
                {
                    Id = Guid.NewGuid(), OrganizationId = organizationId, BankAccountId = account.Id, FormOfMoney = MobileFormOfMoney.Bank,
                    IsCredit = false, Date = DateTime.Today.AddDays(-1), Sum = 12500, Description = "Оплата по счёту"
                });
                foreach (var number in new[] { "15", "16" })
                {
                    var document = new MobileDocument { Id = Guid.NewGuid(), Number = number, Date = DateTime.Today, Type = MobileDocumentType.Bill, Status = MobileDocumentStatus.Draft, WithFacture = true };
                    entities.SaveDocument(organizationId, document, new[] { new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = "Услуги", UnitName = "шт", Quantity = 1, Price = 1000, Sum = 1000 } });
                }
            }
            server.AddReportingTask(organizationId, new ReportingTaskSpec { Kind = ReportingTaskKind.Other, Year = 2025, State = ReportingTaskState.Actual });
        }
    }
}
