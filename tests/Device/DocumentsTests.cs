using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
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
    }
}
