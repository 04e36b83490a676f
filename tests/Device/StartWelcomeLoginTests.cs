using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>
    /// The start and its routing, the welcome screen, and logging in and out, from the program's start, then
    /// the rules of the login form.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class StartWelcomeLoginTests
    {
        /// <summary>
        /// A phone that is logged in and has a PIN starts on the PIN screen, not on the welcome screen. The backend
        /// stand-in outlives the app here, as a real server outlives a phone's restart.
        /// </summary>
        [Fact]
        public void LoggedInPhoneWithAPinStartsOnThePinScreen()
        {
            var data = NewDataFolder();
            using (var server = BackendServer.Start(5380))
            {
                AddAccount(server, "pin-start@test.ru");
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.StartsWith("Screen: PreloginActivity", device.Screen);
                    LogIn(device, "pin-start@test.ru");
                    EnterPin(device, "1234");
                    EnterPin(device, "1234");
                    var screen = FinishFirstRun(device);
                    Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                }

                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.StartsWith("Screen: PinCodeEnterActivity", device.Screen);
                    Assert.Contains("topText TextView \"Введите код\"", device.Screen);
                }
            }
        }

        /// <summary>
        /// After an update whose code has a column the stored schema lacks (the snapshot and the table as the older
        /// version left them in the data folder), the start opens the database upgrade screen, which rebuilds the table,
        /// downloads everything again, records the new schema and goes on to the main tabs.
        /// </summary>
        [Fact]
        public void SchemaLeftByAnOlderVersionOpensTheDatabaseUpgradeThenTheMainTabs()
        {
            var data = NewDataFolder();
            using (var server = BackendServer.Start(5380))
            {
                AddAccount(server, "upgrade@test.ru");
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    LogInToMainScreen(device, "upgrade@test.ru");
                }
                // The code's marker column that forces this table's rebuild on update is new to the older version.
                AsAnOlderVersionLeftIt(data, "Contractor", "FakeFieldForUpdates5");

                // The upgrade waits for its download; the launch settles for its whole time limit before it returns.
                server.HoldCalls("MobileGetUpdates");
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.Contains("Screen: DatabaseUpgradeActivity", device.Screen);

                    server.ReleaseCalls("MobileGetUpdates");
                    var screen = device.Do("wait");

                    Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                    Assert.Contains("FakeFieldForUpdates5", StoredColumns(data, "Contractor"));
                    Assert.Contains("FakeFieldForUpdates5", TableColumns(data, "Contractor"));
                }
            }
        }

        /// <summary>
        /// A build whose settings name a profile other than Production starts on the server picker, filled from the
        /// settings; the scheme, host and port typed there are the server the app then talks to.
        /// </summary>
        [Fact]
        public void AnotherProfileStartsOnTheServerPickerAndTalksToTheChosenServer()
        {
            using (var chosen = BackendServer.Start(0))
            using (var device = DeviceRunner.Device.Launch(profile: "Debug"))
            {
                AddAccount(chosen, "picked@test.ru");
                var screen = device.Screen;
                Assert.StartsWith("Screen: AppConfigurationActivity", screen);
                Assert.Contains("schemeEditText EditText \"http\"", screen);
                Assert.Contains("hostEditText EditText \"127.0.0.1\"", screen);
                Assert.Contains("portEditText EditText \"5380\"", screen);

                device.Do("type portEditText " + chosen.Port);
                screen = device.Do("tap startButton");
                Assert.Contains("Screen: PreloginActivity", screen);

                screen = LogIn(device, "picked@test.ru");

                Assert.StartsWith("Screen: PinCodeFirstSetActivity", screen);
                Assert.Single(chosen.State.FirstOpens);
                Assert.Empty(device.Server.State.FirstOpens);
                Assert.Empty(device.Server.GetAccounts());
            }
        }

        /// <summary>
        /// A fresh install starts on the welcome (prelogin) screen; its content tiles and buttons each open their
        /// screen, and back returns to the welcome screen (the login screen opens over it); the first start is reported
        /// to the server once.
        /// </summary>
        [Fact]
        public void WelcomeScreenTilesAndButtonsOpenTheirScreens()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                Assert.StartsWith("Screen: PreloginActivity\n", device.Screen);
                Assert.Contains("  loginButton Button", device.Screen);
                Assert.Contains("contentRecyclerView RecyclerView (5 items)", device.Screen);

                Assert.StartsWith("Screen: ElbaContentActivity \"Статьи и видео\"", device.Do("item contentRecyclerView 3"));
                Assert.StartsWith("Screen: PreloginActivity", device.Do("back"));
                Assert.StartsWith("Screen: RegistrationActivity \"Регистрация\"", device.Do("tap registrationButton"));
                Assert.StartsWith("Screen: PreloginActivity", device.Do("back"));
                Assert.StartsWith("Screen: LoginToDemoActivity \"Демоверсия\"", device.Do("tap registrationDemoButton"));
                Assert.StartsWith("Screen: PreloginActivity", device.Do("back"));
                var screen = device.Do("tap loginButton");
                Assert.StartsWith("Screen: LoginActivity \"Вход\"", screen);
                Assert.Contains("Back stack: PreloginActivity > LoginActivity", screen);
                Assert.Contains("loginEditText SpecialEditText", screen);

                Assert.Single(device.Server.State.FirstOpens);
            }
        }

        /// <summary>
        /// A user of an account the server holds logs in (this phone has none of its data yet, so the first-run
        /// setup comes next) and logs out from the More tab back to the welcome screen; the next start stays there, and
        /// logging in again, the login kept in the form, goes straight to the main tabs.
        /// </summary>
        [Fact]
        public void LogInThenLogOutFromTheMoreTabThenLogInAgain()
        {
            var data = NewDataFolder();
            using (var server = BackendServer.Start(5380))
            {
                AddAccount(server, "login@test.ru");
                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.StartsWith("Screen: PinCodeFirstSetActivity", LogIn(device, "login@test.ru"));
                    device.Do("tap skipStepButton");
                    Assert.StartsWith("Screen: MainPageTabbedActivity", FinishFirstRun(device));

                    device.Do("tap rlMorePagesFragment");
                    var screen = device.Do("tap ExitButton");
                    Assert.StartsWith("Screen: PreloginActivity", screen);
                    Assert.DoesNotContain("Back stack:", screen);
                }

                using (var device = DeviceRunner.Device.Launch(data, startServer: false))
                {
                    Assert.StartsWith("Screen: PreloginActivity", device.Screen);
                    var screen = device.Do("tap loginButton");
                    Assert.Contains("loginEditText SpecialEditText \"login@test.ru\"", screen);
                    device.Do("type passwordEditText " + Password);
                    screen = device.Do("tap login");
                    Assert.StartsWith("Screen: MainPageTabbedActivity", screen);
                    Assert.Contains("rlDashboardFragment BottomNavigationItemView selected", screen);
                }
            }
        }

        // ---- the rules of the login form ----

        /// <summary>
        /// The login form checks the e-mail's form and the password's length itself, each on its own, and asks the server
        /// nothing until both are right.
        /// </summary>
        [Fact]
        public void LoginFormRefusesABadEmailAndAShortPasswordWithoutAskingTheServer()
        {
            var log = new StringWriter();
            using (var device = DeviceRunner.Device.Launch(serverLog: TextWriter.Synchronized(log)))
            {
                device.Do("tap loginButton");
                device.Do("type loginEditText login.test.ru");
                device.Do("type passwordEditText 12345");

                var screen = device.Do("tap login");

                Assert.StartsWith("Screen: LoginActivity", screen);
                Assert.Contains("errorTextView TextView \"Некорректный Email\\nПароль должен быть не короче 6 символов\"", screen);

                device.Do("type loginEditText login@test.ru");
                screen = device.Do("tap login");

                Assert.StartsWith("Screen: LoginActivity", screen);
                Assert.Contains("errorTextView TextView \"Пароль должен быть не короче 6 символов\"", screen);
                Assert.DoesNotContain("MobileAuthentication/Login", log.ToString());

                device.Do("type passwordEditText 123456");
                device.Do("tap login");
                Assert.Contains("MobileAuthentication/Login", log.ToString());
            }
        }

        /// <summary>
        /// A password the server refuses marks both fields and says so, and the user stays on the form; the right one
        /// then gets through.
        /// </summary>
        [Fact]
        public void WrongPasswordIsRefusedOnBothFields()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                AddAccount(device.Server, "wrong@test.ru");
                device.Do("tap loginButton");
                device.Do("type loginEditText wrong@test.ru");
                device.Do("type passwordEditText not-" + Password);

                var screen = device.Do("tap login");

                Assert.StartsWith("Screen: LoginActivity", screen);
                Assert.Contains("loginEditTextWrapper SpecialTextInputLayout error=", screen);
                Assert.Contains("passwordEditTextWrapper SpecialTextInputLayout error=", screen);
                Assert.Contains("errorTextView TextView \"Неверная почта или пароль\"", screen);

                device.Do("type passwordEditText " + Password);
                Assert.StartsWith("Screen: PinCodeFirstSetActivity", device.Do("tap login"));
            }
        }

        /// <summary>
        /// An account without an organization gets past the password but is told it has none, and the login form is
        /// usable again.
        /// </summary>
        [Fact]
        public void AccountWithoutOrganizationIsToldSoAndTheFormStaysUsable()
        {
            using (var device = DeviceRunner.Device.Launch())
            {
                lock (device.Server.State)
                    device.Server.State.Accounts.Create("none@test.ru", Password, demo: false);

                Assert.Contains("Вы ещё не создали ни одной организации", LogIn(device, "none@test.ru"));

                var screen = device.Do("dialog positive");
                Assert.StartsWith("Screen: LoginActivity", screen);
                Assert.Contains("login Button", screen);
            }
        }

        // ---- helpers ----

        private static string FilesFolder(string data)
        {
            return Path.Combine(data, "files");
        }

        /// <summary>
        /// What an older version of the app left: a table without a column the current code has, and the stored schema
        /// snapshot that says so.
        /// </summary>
        private static void AsAnOlderVersionLeftIt(string data, string table, string column)
        {
            var snapshotFile = Path.Combine(FilesFolder(data), "databaseSchemeSnapshot_keyvalue.data");
            var snapshot = JArray.Parse(File.ReadAllText(snapshotFile));
            var stored = (JObject)snapshot.Single(x => (string)x["TypeName"] == table)["FieldsAndTypes"];
            Assert.True(stored.Remove(column));
            File.WriteAllText(snapshotFile, snapshot.ToString());
            using (var connection = new SQLite.SQLiteConnection(Path.Combine(FilesFolder(data), "database.db3")))
                connection.Execute("ALTER TABLE \"" + table + "\" DROP COLUMN \"" + column + "\"");
            Assert.DoesNotContain(column, TableColumns(data, table));
        }

        private static string[] StoredColumns(string data, string table)
        {
            var snapshot = JArray.Parse(File.ReadAllText(Path.Combine(FilesFolder(data), "databaseSchemeSnapshot_keyvalue.data")));
            return ((JObject)snapshot.Single(x => (string)x["TypeName"] == table)["FieldsAndTypes"]).Properties().Select(x => x.Name).ToArray();
        }

        private static string[] TableColumns(string data, string table)
        {
            using (var connection = new SQLite.SQLiteConnection(Path.Combine(FilesFolder(data), "database.db3")))
                return connection.GetTableInfo(table).Select(x => x.Name).ToArray();
        }
    }
}
