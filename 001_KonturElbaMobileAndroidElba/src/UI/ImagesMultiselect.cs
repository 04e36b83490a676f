/*
 * Opens the image and file picking bottom sheet after a storage permission check and turns the
 * user's choice into an action result. ShowAsync asks the permission checker first. Denied yields
 * NoActionResult, and NotGranted shows an alert that offers the app settings screen. Otherwise the
 * sheet is built on the UI thread, and the method awaits a TaskCompletionSource that the sheet's
 * attach listener completes with the callback's result. Only one sheet is tracked, and a new call
 * dismisses a previous sheet that is still added.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ImagesMultiselect : IImagesMultiselect
    {
        private readonly Lazy<IDialogs> dialogs;
        private readonly IUiThread uiThread;
        private readonly IFilesAttachService filesAttachService;
        private readonly IFileSharingPermissionChecker permissionChecker;
        private readonly ImagesCache imagesCache;
        private readonly ILog log;
        private MultiselectBottomDialog currentBottomDialog;

        public ImagesMultiselect(IUiThread uiThread, IFilesAttachService filesAttachService, ImagesCache imagesCache, ILog log,
            Func<IDialogs> dialogs, IFileSharingPermissionChecker permissionChecker)
        {
            // The dialogs factory is wrapped lazily, so it is first called when a dialog is
            // actually needed.
            this.dialogs = new Lazy<IDialogs>(dialogs);
            this.uiThread = uiThread;
            this.filesAttachService = filesAttachService;
            this.imagesCache = imagesCache;
            this.log = log;
            this.permissionChecker = permissionChecker;
        }

        public void Show(Func<FileAttachResult[], IActionResult> attachCallback, ImagesMultiselectOptions options)
        {
            // Starts ShowAsync in the background and discards its action result; callers that need
            // the result use ShowAsync.
            Task.Run(async () => { return await ShowAsync(attachCallback, options); });
        }
        
        public async Task<IActionResult> ShowAsync(Func<FileAttachResult[], IActionResult> attachCallback, ImagesMultiselectOptions options)
        {
            var checkingResult = await permissionChecker.CanWriteFile();
            if (checkingResult == CheckingResult.Denied)
                return NoActionResult.Instance;

            if (checkingResult == CheckingResult.NotGranted)
                return await CreateNotPermissionsDialog();

            // Bridges the sheet's UI callback back to this awaiting method; each call gets its own
            // source.
            var completionSource = new TaskCompletionSource<IActionResult>();
            uiThread.Invoke(() => ShowAsyncOnUi(attachCallback, completionSource, options));

            return await completionSource.Task;
        }

        private void ShowAsyncOnUi(Func<FileAttachResult[], IActionResult> attachCallback, TaskCompletionSource<IActionResult> completionSource,
            ImagesMultiselectOptions options)
        {
            // The current activity must be a FragmentActivity, or this cast throws.
            var fragmentManager = ((FragmentActivity)ActivityKeeper.Instance.Activity).SupportFragmentManager;

            // A sheet still attached from an earlier call is closed before the new one replaces it
            // in the field.
            if (currentBottomDialog != null && currentBottomDialog.IsAdded) {
                currentBottomDialog.Dismiss();
                currentBottomDialog = null;
            }

            currentBottomDialog = new MultiselectBottomDialog(imagesCache, filesAttachService, options, log, dialogs.Value);
            currentBottomDialog.AddOnAttachListener(files =>
            {
                // With a null callback the awaited result is null.
                var callbackResult = attachCallback?.Invoke(files);
                // A TaskCompletionSource accepts SetResult only once, so the sheet must call its
                // listener once per opening.
                completionSource.SetResult(callbackResult);
            });
            currentBottomDialog.Show(fragmentManager);
        }

        private Task<IActionResult> CreateNotPermissionsDialog()
        {
            // The alert's task result is what ShowAsync returns, e.g. the
            // GoToAppSettingsActionResult built by the "Настройки" button.
            return dialogs.Value.NewAlert()
                .SetData("Не предоставлены права", "Без доступа к внешнему хранилищу вы не можете прикрепить файлы")
                .SetHideButton("ОК")
                .SetMainButton(new ButtonForAlert("Настройки", () =>
                    new GoToAppSettingsActionResult(GoToAppSettingsActionResult.SettingsScreen.ApplicationDetailsSettings)), false)
                .ShowAsync();
        }
    }
}
