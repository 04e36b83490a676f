/*
 * Checks and requests external storage read and write permissions, turning the Android permission
 * dialog into an awaitable result. CanReadFile and CanWriteFile return success at once when the
 * permission is already granted; otherwise they store a completion source, start the system
 * request and return its task. SetResult receives the request code and grant results, picks the
 * completion source by request code and completes it. A persisted flag tells a first denial from a
 * repeated one.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class FileSharingPermissionChecker : IFileSharingPermissionChecker
    {
        /// <summary>
        /// One pending source per permission kind; each new request replaces the previous one.
        /// </summary>
        private TaskCompletionSource<CheckingResult> fileWriteTaskCompletionSource;
        private TaskCompletionSource<CheckingResult> fileReadTaskCompletionSource;

        /// <summary>
        /// These codes tie a permission request to its SetResult call; SetResult ignores any other
        /// code.
        /// </summary>
        private const int PERMISSION_WRITE_REQUEST_CODE = 42;
        private const int PERMISSION_READ_REQUEST_CODE = 43;

        /// <summary>
        /// Storage key for one flag shared by read and write requests; it is set on the first
        /// permission result of either kind.
        /// </summary>
        private const string IS_ALREADY_REQUESTED_READ_WRITE_KEY = "isAlreadyRequestedReadWrite";
        private readonly Lazy<IApplicationKeyValueStorage> keyValueStorage;

        public FileSharingPermissionChecker(Func<IApplicationKeyValueStorage> keyValueStorage)
        {
            this.keyValueStorage = new Lazy<IApplicationKeyValueStorage>(keyValueStorage);
        }

        public Task<CheckingResult> CanWriteFile()
        {
            if (ContextCompat.CheckSelfPermission(ActivityKeeper.Instance.Activity, Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return Task.FromResult(CheckingResult.Success);
            }

            fileWriteTaskCompletionSource = new TaskCompletionSource<CheckingResult>();
            ActivityCompat.RequestPermissions(ActivityKeeper.Instance.Activity, new[] { Manifest.Permission.WriteExternalStorage }, PERMISSION_WRITE_REQUEST_CODE);

            return fileWriteTaskCompletionSource.Task;
        }

        public Task<CheckingResult> CanReadFile()
        {
            var context = ActivityKeeper.Instance.Activity;

            if (ContextCompat.CheckSelfPermission(context, Manifest.Permission.ReadExternalStorage) == Permission.Granted)
            {
                return Task.FromResult(CheckingResult.Success);
            }

            fileReadTaskCompletionSource = new TaskCompletionSource<CheckingResult>();
            ActivityCompat.RequestPermissions(context, new[] { Manifest.Permission.ReadExternalStorage }, PERMISSION_READ_REQUEST_CODE);

            return fileReadTaskCompletionSource.Task;
        }

        public void SetResult(int requestCode, Permission[] grantResults)
        {
            // An empty grant array counts as denied; only the first entry is read, since each
            // request asks for a single permission.
            var isGranted = !grantResults.IsEmpty() && grantResults[0] == Permission.Granted;
            // The flag is read before it is saved. The first result ever therefore gives
            // FailureNotAlreadyRequested on denial, and every later denial, read or write, gives
            // FailureAlreadyRequested.
            var isAlreadyRequested = keyValueStorage.Value.GetBoolOrFalse(IS_ALREADY_REQUESTED_READ_WRITE_KEY);
            keyValueStorage.Value.Save(IS_ALREADY_REQUESTED_READ_WRITE_KEY, true);

            var result = CheckingResult.Success;
            if (!isGranted)
            {
                result = isAlreadyRequested
                    ? CheckingResult.FailureAlreadyRequested
                    : CheckingResult.FailureNotAlreadyRequested;
            }

            switch (requestCode)
            {
                case PERMISSION_WRITE_REQUEST_CODE: fileWriteTaskCompletionSource.TrySetResult(result); return;
                case PERMISSION_READ_REQUEST_CODE: fileReadTaskCompletionSource.TrySetResult(result); return;
            }
        }
    }
}
