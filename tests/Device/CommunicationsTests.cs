using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// Letters from the tax office, the support chat, what's new and the articles, push notifications
    /// and the sync in the background, each from the program's start.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class CommunicationsTests
    {
        private const string Inn = "667102007972";

        /// <summary>
        /// Letters ask for the INN first (a short one is refused); two letters come, the plain one opens (read on the
        /// server) with its attachments, an attachment is previewed page by page and shared; the encrypted one is
        /// decrypted by the myDSS confirmation and opens with its text.
        /// </summary>
        [Fact]
        public void LettersAreReadPreviewedSharedAndDecryptedThroughDss()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "letters@test.ru");
                server.SetCertificate(organization, MobileCertificateType.Dss);
                var demand = server.AddLetter(organization, new LetterSpec
                {
                    Subject = "Требование о представлении пояснений",
                    Text = "Просим представить пояснения к декларации",
                    Date = DateTime.Today.AddDays(-1),
                    IsDemand = true,
                    Attachments = new[] { new LetterAttachmentSpec { Name = "Требование.pdf", Pages = 2 }, new LetterAttachmentSpec { Name = "Приложение.pdf" } }
                });
                server.AddLetter(organization, new LetterSpec { Subject = "Информационное письмо", Text = "Сообщаем о смене реквизитов", Date = DateTime.Today, Encrypted = true });
                LogInToMainScreen(device, "letters@test.ru");
                device.Do("tap rlMorePagesFragment");

                Assert.StartsWith("Screen: LetterInnFillmissingActivity", device.Do("tap LettersButton"));
                device.Do("type innEditText 1234");
                Assert.Contains("\"ИНН должен состоять из 12 символов\"", device.Do("menu saveButton"));
                device.Do("type innEditText " + Inn);
                device.Do("wait");
                var screen = device.Do("menu saveButton");
                Assert.StartsWith("Screen: LetterListActivity", screen);
                Assert.Contains("#0 - LinearLayout", screen);
                Assert.Contains("letterSubjectTextView SpecialTextView \"Информационное письмо\"", screen);

                screen = device.Do("item RecyclerView 1");
                Assert.Contains("letterTextTextView SpecialTextView \"Просим представить пояснения к декларации\"", screen);
                Assert.Contains("attachmentFileNameTextView SpecialTextView \"Приложение.pdf\"", screen);
                Assert.True(server.GetLetters(organization).Single(x => x.Id == demand).Read);
                screen = device.Do("item letterAttachmentsGridView 0");
                Assert.StartsWith("Screen: LetterAttachmentPreviewActivity", screen);
                Assert.Contains("touchImageView TouchImageView", device.Do("scroll viewPager 1"));
                Assert.Contains("has no item 2", device.Do("scroll viewPager 2"));
                Assert.Contains("Left the app:", device.Do("menu sharedButton"));
                device.Do("back");
                device.Do("back");

                device.Do("install ru.cryptopro.mydss mydss");
                screen = device.Do("item RecyclerView 0");
                Assert.StartsWith("Screen: LettersDssActivity", screen);
                Assert.Contains("\"Подтвердите расшифровку\"", screen);
                Assert.Contains("mydss://", device.Do("tap dssCompleteButton"));
                device.Do("home");
                var saga = server.GetDssSagas(organization).Single().Id;
                server.MoveDssSaga(saga);
                device.Do("link konturelbadss://mydss_callback?mydss_result=success");
                server.MoveDssSaga(saga);

                screen = WaitFor(device, "Screen: LetterDetailActivity", 30);
                Assert.Contains("letterTextTextView SpecialTextView \"Сообщаем о смене реквизитов\"", screen);
            }
        }

        /// <summary>
        /// The chat asks the name first (an empty one is refused when it is changed), sends a message and a picked
        /// image, shows the technician's answer and takes a rating; an image shared from another app opens the chat with
        /// it attached; an answer that comes while the app is in the background shows its notification, which opens
        /// the chat.
        /// </summary>
        [Fact]
        public void ChatAsksTheNameSendsTextAndImagesGetsAnswersAndNotifiesInTheBackground()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var image = Path.Combine(Path.GetTempPath(), "chat-" + Guid.NewGuid().ToString("N") + ".png");
                File.WriteAllBytes(image, Printing.BlankPng());
                AddAccount(server, "chat@test.ru");
                server.AddTechnician("Мария", "Петрова");
                LogInToMainScreen(device, "chat@test.ru");
                device.Do("tap rlMorePagesFragment");

                Assert.Contains("start_chat_button Button disabled", device.Do("tap ChatButton"));
                device.Do("type chat_name Иван");
                Assert.StartsWith("Screen: ChatActivity", device.Do("tap start_chat_button"));
                device.Do("menu action_name");
                device.Do("type chat_name");
                Assert.Contains("\"Пожалуйста укажите ваше имя\"", device.Do("menu action_save"));
                device.Do("dialog positive");
                device.Do("back");
                device.Do("type typingText Как выставить счёт?");
                device.Do("tap sendButton");
                device.Do("tap sendFileButton");
                device.Do("tap gallery_button");
                device.Do("pick " + image);
                device.Do("tap sendButton");
                device.Do("wait");
                server.AnswerChat("chat@test.ru", "Нажмите плюс на вкладке документов");
                var screen = WaitFor(device, "\"Нажмите плюс на вкладке документов\"", 30);
                Assert.Contains("\"В чат вошёл консультант Мария\"", screen);
                var issue = server.GetChatIssues("chat@test.ru").Single();
                Assert.Equal("Иван", issue.UserName);
                Assert.Contains(issue.Messages, x => x.MessageType == "UserMessage" && x.Content == "Как выставить счёт?");
                Assert.Contains(issue.Messages, x => x.MessageType == "UserFile");

                server.CloseChatIssue("chat@test.ru");
                WaitFor(device, "fourthStarImageView", 30);
                device.Do("tap fourthStarImageView");
                device.Do("wait");
                Assert.Equal(new[] { 4 }, server.GetChatIssues("chat@test.ru").Single().Ratings);

                device.Do("home");
                screen = device.Do("share " + image);
                Assert.StartsWith("Screen: ChatActivity", screen);
                Assert.Contains("attached_image ImageView", screen);
                device.Do("tap sendButton");
                device.Do("wait");
                device.Do("home");
                Assert.StartsWith("Job: ", device.Do("job"));
                server.AnswerChat("chat@test.ru", "Фото получили");
                screen = WaitFor(device, "Notification 5678:", 30);
                Assert.Matches("Notification 5678: \"Чат с поддержкой\" \"[^\"]*Фото получили\"", screen);
                Assert.StartsWith("Screen: ChatActivity", device.Do("notification 5678"));
                File.Delete(image);
            }
        }

        /// <summary>
        /// Opening what's new marks every item read on the server; a text, a picture and a picture collection open;
        /// the articles and videos lists show the content service's feed and an article opens in the browser,
        /// where a malformed intent link is ignored.
        /// </summary>
        [Fact]
        public void WhatsNewIsMarkedReadItsDetailsOpenAndAnArticleOpensFromTheContentLists()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                AddAccount(server, "content@test.ru");
                LogInToMainScreen(device, "content@test.ru");
                device.Do("tap rlMorePagesFragment");

                Assert.Contains("MainRecyclerView RecyclerView (17 items)", device.Do("tap WhatsNewButton"));
                device.Do("wait");
                lock (server.State)
                    Assert.Equal(17, server.State.Entities.WhatsNewItemStates.All(server.State.Accounts.Find("content@test.ru").UserId).Count(x => x.IsRead));
                Assert.StartsWith("Screen: WhatsNewDetailTextActivity", device.Do("item MainRecyclerView 0"));
                device.Do("back");
                Assert.StartsWith("Screen: WhatsNewDetailPictureActivity", device.Do("item MainRecyclerView 1"));
                device.Do("back");
                var screen = device.Do("item MainRecyclerView 8");
                Assert.StartsWith("Screen: WhatsNewDetailPictureCollectionActivity", screen);
                Assert.Contains("TryButton Button \"Попробовать\"", screen);
                device.Do("back");
                device.Do("back");

                screen = device.Do("tap ContentButton");
                Assert.Contains("\"Новые сроки отчётности для ИП\"", screen);
                Assert.Contains("\"Онлайн-касса за пять минут\"", screen);
                Assert.Contains("\"Какие взносы платит ИП за себя\"", screen);
                screen = device.Do("item act_elba_content_texts 0");
                Assert.StartsWith("Screen: BrowserActivity", screen);
                Assert.Contains("url=\"https://accounting-service.example/enquiry/contributions\"", screen);

                screen = device.Do("link intent://enquiry#Intent;scheme=https;contributions;end");
                Assert.Contains("url=\"https://accounting-service.example/enquiry/contributions\"", screen);
            }
        }

        /// <summary>
        /// Before login a push shows nothing; after it each type the app routes shows its notification and opens its
        /// screen; a new push token is saved with the device's push settings.
        /// </summary>
        [Fact]
        public void EachPushTypeShowsItsNotificationAndOpensItsScreen()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "push13@test.ru");
                Assert.DoesNotContain("Notification", device.Do("push KdrLine {}"));
                LogInToMainScreen(device, "push13@test.ru");

                Assert.StartsWith("Screen: TasksListActivity", Open(device, "NewReports {\"TaskName\":\"Usn\",\"Year\":2024,\"Month\":3,\"TaskKey\":\"usn\",\"NewTaskCount\":1}"));
                Assert.StartsWith("Screen: MainPageTabbedActivity \"Деньги\"", Open(device, "KdrLine {}"));
                Assert.StartsWith("Screen: TasksListActivity", Open(device, "Reminder {}"));
                Assert.Contains("url=\"https://accounting-service.example/offer\"", Open(device, "SpecialOffer {\"Url\":\"https://accounting-service.example/offer\"}"));
                Assert.StartsWith("Screen: MainPageTabbedActivity \"Контур.Эльба\"", Open(device, "Promo"));
                Assert.StartsWith("Screen: ChatActivity", Open(device, "ChatMessage {\"Id\":\"" + Guid.NewGuid() + "\"}"));
                Assert.StartsWith("Screen: MainPageTabbedActivity \"Документы\"", Open(device, "IncomingDocument {}"));
                Assert.StartsWith("Screen: LetterListActivity", Open(device, "LetterFromGM {\"OrganizationId\":\"" + organization + "\"}"));
                var login = server.StartLoginFromAnotherDevice("push13@test.ru");
                Assert.StartsWith("Screen: PushLoginActivity", Open(device, "UserLoginToOrganization " + login.Push.Data));

                device.Do("token");
                device.Do("wait");
                lock (server.State)
                    Assert.Contains(server.State.Accounts.Find("push13@test.ru").Devices.Values, x => x.RegistrationId == Firebase.Iid.FirebaseInstanceId.Instance.Token);
            }
        }

        /// <summary>
        /// The alarm syncs on Wi-Fi in the Wi-Fi mode and skips mobile data, syncs on mobile data when always on,
        /// and is gone when the sync is off; after a restart the boot broadcast sets it again and its sync uploads the
        /// database the server asked for; a downgrade drops the data and reloads it through the upgrade screen.
        /// </summary>
        [Fact]
        public void TheAlarmSyncsByModeAndAfterBootAndDoesTheDatabaseActions()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                var server = device.Server;
                var organization = AddAccount(server, "background@test.ru");
                LogInToMainScreen(device, "background@test.ru");
                device.Do("tap rlMorePagesFragment");
                server.AddLetter(organization, new LetterSpec { Subject = "Письмо 1" });

                device.Do("network mobile");
                Assert.DoesNotContain("counter TextView \"1\"", device.Do("alarm"));
                device.Do("network wifi");
                Assert.Contains("counter TextView \"1\"", device.Do("alarm"));
                SetMode(device, "Включена");
                device.Do("network mobile");
                server.AddLetter(organization, new LetterSpec { Subject = "Письмо 2" });
                Assert.Contains("counter TextView \"2\"", device.Do("alarm"));
                SetMode(device, "Отключена");
                Assert.Contains("error: the app has set no alarm", device.Do("alarm"));
                SetMode(device, "Включена");

                Assert.Contains("Broadcast: android.intent.action.BOOT_COMPLETED (1 receiver(s))", device.Do("boot"));
                server.SetDatabaseAction("background@test.ru", LocalDatabaseAction.AnalyticsDatabase);
                Assert.StartsWith("Alarm: ", device.Do("alarm"));
                device.Do("wait");
                Assert.StartsWith("SQLite format 3", System.Text.Encoding.ASCII.GetString(server.GetUploadedDatabases("background@test.ru").Single().Bytes, 0, 15));

                device.Do("open");
                device.Do("tap rlMorePagesFragment");
                Assert.Contains("Back stack: MainPageTabbedActivity > SettingsActivity", device.Do("tap SettingsButton"));
                server.SetDatabaseAction("background@test.ru", LocalDatabaseAction.DowngradeDatabase);
                device.Do("alarm");
                var screen = device.Do("wait");
                Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                Assert.DoesNotContain("Back stack:", screen);
                lock (server.State)
                    Assert.False(server.State.DatabaseActions.ContainsKey(server.State.Accounts.Find("background@test.ru").UserId));
            }
        }

        // ---- helpers ----

        /// <summary>A push of the type and data arrives, its notification shows, and a tap on it opens the screen it returns.</summary>
        private static string Open(DeviceRunner.Device device, string push)
        {
            var screen = device.Do("push " + push);
            var shown = Regex.Matches(screen, "Notification (\\d+):").Select(x => int.Parse(x.Groups[1].Value)).ToArray();
            Assert.True(shown.Length > 0, "no notification for " + push + ":\n" + screen);
            device.Do("notification " + shown.Max());
            return device.Do("wait");
        }

        /// <summary>Settings → the background sync's mode → the item of that title; back on the More tab.</summary>
        private static void SetMode(DeviceRunner.Device device, string title)
        {
            device.Do("tap SettingsButton");
            device.Do("tap background_loading_mode_arrow_button");
            Assert.Contains("captionTextView TextView \"" + title + "\"", device.Do("dialog " + title));
            device.Do("back");
        }
    }
}
