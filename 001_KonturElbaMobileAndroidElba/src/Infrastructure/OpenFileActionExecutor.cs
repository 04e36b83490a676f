/*
 * Opens a local file in an external app the user chooses. On the UI thread it derives a MIME type
 * from the file extension, wraps the path in a public content URI from the file provider and
 * starts a chooser with read access granted.
 */
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Webkit = Android.Webkit;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class OpenFileActionExecutor : IActionResultExecutor<OpenFileActionResult>
	{
		private readonly IUiThread uiThread;

		public OpenFileActionExecutor(IUiThread uiThread)
		{
			this.uiThread = uiThread;
		}

		public void Execute(OpenFileActionResult actionResult)
		{
			uiThread.Invoke(() =>
			{
				var mimeType = Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(actionResult.FilePath.GetFileExtension())
					?? "*/*";

				var intent = new Intent(Intent.ActionView)
					.SetDataAndType(ElbaFileProvider.GetPublicPath(actionResult.FilePath), mimeType)
					.AddFlags(ActivityFlags.GrantReadUriPermission);

				intent = Intent.CreateChooser(intent, "Выберите приложение");

				ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity).StartActivity(intent);
			});
		}
	}
}
