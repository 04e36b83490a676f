/*
 * Receives images shared from other apps through the send intent and opens them as an attachment
 * in the chat screen. OnCreate accepts only the send action and HandleActionSend keeps only image
 * types. HandleActionSendImage then checks sign-in, copies the image into memory and navigates
 * with the file attached.
 */
using System.IO;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Android.Content.PM;
using Android.OS;
using Android.Net;
using Android.Views;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	[Activity(
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		WindowSoftInputMode = SoftInput.AdjustResize)]
	[IntentFilter(new[] { Intent.ActionSend }, Label = "Отправить в чат", Categories = new[] { Intent.CategoryDefault }, DataMimeType = "image/*")]
	public class IntentFilterHandlerActivity : Android.Support.V7.App.AppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			if (Intent.Action == Intent.ActionSend)
			{
				HandleActionSend(Intent);
			}
		}

		private void HandleActionSend(Intent intent)
		{
			// A missing MIME type becomes empty, so StartsWith cannot fail on null.
			var mimeType = intent.Type.EmptyIfNull();
			if (mimeType.StartsWith("image/"))
			{
				var imageUri = (Uri)intent.GetParcelableExtra(Intent.ExtraStream);
				HandleActionSendImage(imageUri);
			}
		}


		private void HandleActionSendImage(Uri imageUri)
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(this, true);
			}

			var container = ElbaApplication.Container;
			var goToAction = container?.Get<GoToActionExecutor>();

			var isAuthenticated = PersistentAuthenticationContext.IsAuthenticated(container);

			// Users who are not signed in go to the prelogin screen, and the shared image is
			// dropped.
			if (!isAuthenticated)
			{ 
				var goToAndReset = container?.Get<PreloginScreenHelper>();
				if (goToAndReset != null)
				{
					goToAction?.Execute(goToAndReset.GoToAndReset());
				}

				return;
			}

			using(var stream = ContentResolver.OpenInputStream(imageUri))
			{
				// The image is copied into memory because the source stream is closed when this
				// block ends; the memory stream is handed to the attach result and not disposed
				// here.
				var memoryStream = new MemoryStream();
				stream.CopyTo(memoryStream);
				var fileName = FilesAttachService.GetFileName(ContentResolver, imageUri);

				// Replace history is used here, while opening the chat from a notification uses
				// separate history.
				var action = new GoToFullscreenActionResult(
					typeof(ChatViewModel),
					ScreenHistory.Replace,
					FileAttachResult.Success(memoryStream, fileName)
				);
				goToAction?.Execute(action);
			}
		}
	}
}
