/*
 * Lets a non-production build pick the server endpoint and optionally swap in a SQLite database
 * file before starting the app. The fields start from the bundled endpoint settings. The start
 * button uses the fields as typed, while each preset button overwrites them and starts at once.
 * Choosing a database goes through a system file picker; the chosen file is copied over the app's
 * database file and marks the database as upgraded for the next start. Go saves the endpoint
 * through DebugConfigKeeper, which the splash screen reads back when a push notification
 * relaunches the app.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [Activity]
    public class AppConfigurationActivity : Activity
    {
        /// <summary>
        /// Request code for the file picker; OnActivityResult only acts on results that carry this
        /// code.
        /// </summary>
        public const int DATABASE_FILE = 997;

        private EditText schemeEditText;
        private EditText hostEditText;
        private EditText portEditText;
        private Button startButton;
        /// <summary>
        /// Set only after a database file has been copied in without an exception, and passed to
        /// StartElbaApp by Go; it stays false otherwise.
        /// </summary>
        private bool forceDatabaseAsUpgraded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AppConfiguration);

            schemeEditText = FindViewById<EditText>(Resource.Id.schemeEditText);
            hostEditText = FindViewById<EditText>(Resource.Id.hostEditText);
            portEditText = FindViewById<EditText>(Resource.Id.portEditText);
            startButton = FindViewById<Button>(Resource.Id.startButton);

            var marioButton = FindViewById<Button>(Resource.Id.marioButton);
            var testoButton = FindViewById<Button>(Resource.Id.testoButton);
            var karloButton = FindViewById<Button>(Resource.Id.karloButton);
            var battleButton = FindViewById<Button>(Resource.Id.battleButton);
            var replaceDatabaseButton = FindViewById<Button>(Resource.Id.replaceDatabaseButton);
            var diegoButton = FindViewById<Button>(Resource.Id.diegoButton);
            var julioButton = FindViewById<Button>(Resource.Id.julioButton);
            var ricardoButton = FindViewById<Button>(Resource.Id.ricardoButton);

            // Prefills the fields from the bundled settings, so pressing start without edits uses
            // the default endpoint.
            var endpointSettings = ResourceSettingsLoader.Instance.Get<ElbaEndpointSettings>();
            hostEditText.Text = endpointSettings.Host;
            schemeEditText.Text = endpointSettings.Protocol;
            portEditText.Text = endpointSettings.Port.ToString();
            FindViewById<TextView>(Resource.Id.versionTextView).Text = ApplicationVersion.GetVersion();

            startButton.Click += (_, __) => Go();
            marioButton.Click += (_, __) =>
            {
                // Each preset fills all three fields before calling Go, so the settings Go saves
                // are exactly the preset values.
                SetSettings("mario.test.example", "https", "80");
                Go();
            };
            testoButton.Click += (_, __) =>
            {
                SetSettings("testo.test.example", "https", "80");
                Go();
            };
            karloButton.Click += (_, __) =>
            {
                SetSettings("karlo.test.example", "https", "80");
                Go();
            };
            julioButton.Click += (_, __) =>
            {
                SetSettings("julio.test.example", "https", "80");
                Go();
            };
            ricardoButton.Click += (_, __) =>
            {
                SetSettings("ricardo.test.example", "https", "80");
                Go();
            };
            battleButton.Click += (_, __) =>
            {
                SetSettings("app.example", "https", "80");
                Go();
            };
            diegoButton.Click += (_, __) =>
            {
                SetSettings("diego.test.example", "https", "80");
                Go();
            };
            replaceDatabaseButton.Click += (_, __) =>
            {
                var intent = new Intent(Intent.ActionGetContent);
                intent.SetType("*/*");
                StartActivityForResult(intent, DATABASE_FILE);
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Null data, such as when nothing was chosen, is ignored without showing a toast.
            if (data != null && requestCode == DATABASE_FILE)
            {
                var message = "";
                // Any failure while opening or copying the file is caught, and its message goes
                // into the toast text; the finally block shows the toast for both success and
                // failure.
                try
                {
                    var uri = data.Data;
                    var stream = ContentResolver.OpenInputStream(uri);
                    ReplaceDatabase(stream);
                    message = "Файл извлечен";
                }
                catch (Exception ex)
                {
                    message = "неудачно" + ex.Message + "\n попробуйте перезапустить приложение";
                }
                finally
                {
                    Toast.MakeText(this, message, ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Order matters here: pending SQLite work is flushed and the SQLite library shut down
        /// before the file is overwritten, then initialized again afterwards. The incoming stream
        /// is disposed when copying ends, and the upgraded flag is set only if every step before it
        /// completed.
        /// </summary>
        public void ReplaceDatabase(Stream databaseFile)
        {
            StopConnectionIfNeed();
            SQLite3.Shutdown();
            using (databaseFile)
            {
                // Used only to find the database path; FullFileName decides where the copy is
                // written.
                var databaseFileManager = new DatabaseFileManager(new FilesService(null));
                var fileName = databaseFileManager.FullFileName;
                var directory = new FileInfo(fileName).Directory;
                // On a fresh install the database folder may not exist yet, so it is created first
                // or File.Open would fail.
                if (directory != null && !directory.Exists)
                {
                    directory.Create();
                }

                // FileMode.Create truncates an existing database, so the result holds exactly the
                // picked file's bytes.
                using (var fileStream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    databaseFile.CopyTo(fileStream);
                }
            }

            SQLite3.Initialize();
            forceDatabaseAsUpgraded = true;
        }

        /// <summary>
        /// Before the app container has been built there is nothing to flush; otherwise the
        /// registered ISQLite, if one is resolved, is flushed.
        /// </summary>
        private void StopConnectionIfNeed()
        {
            var container = ElbaApplication.Container;
            if (container != null)
            {
                container.Get<ISQLite>()?.Flush();
            }
        }

        private void SetSettings(string host, string scheme = "https", string port = "80")
        {
            hostEditText.Text = host;
            schemeEditText.Text = scheme;
            portEditText.Text = port;
        }

        /// <summary>
        /// Fields are trimmed first. int.Parse throws FormatException if the port field is empty or
        /// not a number, and then nothing is saved or started. On success the endpoint is persisted
        /// before the app is started, activated and its start logic run with the database flag.
        /// </summary>
        private void Go()
        {
            var endpointSettings = new ElbaEndpointSettings
            {
                Host = hostEditText.Text.Trim(),
                Protocol = schemeEditText.Text.Trim(),
                Port = int.Parse(portEditText.Text.Trim())
            };
            new DebugConfigKeeper(BaseContext).SaveEndpointSettings(endpointSettings);
            ElbaApplication.StartElbaApp(ApplicationConfiguration.Create(GetType()), endpointSettings, null, forceDatabaseAsUpgraded);
            ElbaApplication.Activate();
            ElbaApplication.OnStart();
        }
    }
}
