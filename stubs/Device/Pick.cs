// Stand-in for the phone's other apps that answer the app (the file picker, the gallery and the camera: pick), what the screen tells of an intent that left the app (a share, a chooser), and the pull-to-refresh gesture.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;

namespace DeviceRunner
{
	public sealed partial class Device
	{
		/// <summary>
		/// The app asked another app for a file or a photo (StartActivityForResult): "cancel" comes back without one; else the file at
		/// the path (a blank photo when none is given) is picked in the file picker or gallery, or is the photo the camera takes.
		/// </summary>
		void Pick(string argument)
		{
			var request = Platform.PendingRequest;
			if (request == null)
				throw new CommandException("the app asks no other app for a file or a photo");
			if (argument == "cancel")
			{
				Platform.AnswerExternalIntent(request, Result.Canceled, null);
				return;
			}
			var path = argument.Length == 0 ? BlankPhoto() : System.IO.Path.GetFullPath(argument);
			if (!File.Exists(path))
				throw new CommandException("no file " + path);
			var asked = Target(request.Intent);
			if (asked.Action == MediaStore.ActionImageCapture)
			{
				var output = Platform.LocalPath(asked.GetParcelableExtra(MediaStore.ExtraOutput) as Android.Net.Uri);
				if (output == null)
					throw new CommandException("the camera was given no file to write the photo to");
				File.Copy(path, output, true);
				Platform.AnswerExternalIntent(request, Result.Ok, null);
				return;
			}
			var uri = Platform.ContentUriForFile(path);
			var type = Application.Context.ContentResolver.GetType(uri);
			var offered = new[] { asked.Type }.Concat(asked.Extras?.Get(Intent.ExtraMimeTypes) as string[] ?? new string[0]).Where(x => x != null).ToArray();
			if (!offered.Any(x => x == "*/*" || x == type || x.EndsWith("/*", StringComparison.Ordinal) && type.StartsWith(x.Substring(0, x.Length - 1), StringComparison.Ordinal)))
				throw new CommandException("the picker offers " + string.Join(", ", offered) + ", not " + type);
			Platform.AnswerExternalIntent(request, Result.Ok, new Intent().SetData(uri));
		}

		/// <summary>Pull-to-refresh: a finger pulls down the refresh frame the view stands in.</summary>
		void Pull(string id)
		{
			if (!Platform.PullToRefresh(FindView(id)))
				throw new CommandException("'" + id + "' is in no frame that refreshes when pulled");
		}

		/// <summary>A blank JPEG in the phone's photo folder.</summary>
		string BlankPhoto()
		{
			var folder = System.IO.Path.Combine(DataDirectory, "sdcard", "DCIM");
			Directory.CreateDirectory(folder);
			var path = System.IO.Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture) + ".jpg");
			var bitmap = Bitmap.CreateBitmap(480, 640, Bitmap.Config.Argb8888);
			using (var file = File.Create(path))
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, file);
			return path;
		}

		/// <summary>The intent a chooser wraps, else the intent itself.</summary>
		static Intent Target(Intent intent)
		{
			return intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent ?? intent : intent;
		}

		/// <summary>
		/// An intent that left the app as the phone shows it: a chooser's title, then the action, data, type, subject, text, e-mail
		/// and the files it hands over (name and size).
		/// </summary>
		internal static string Describe(Intent intent)
		{
			if (intent.Action == Intent.ActionChooser)
				return "chooser " + ScreenText.Quote(intent.GetStringExtra(Intent.ExtraTitle) ?? "") + ": " + Describe(Target(intent));
			var text = intent.Action ?? "(no action)";
			if (intent.Data != null)
				text += " " + intent.Data;
			if (intent.Type != null)
				text += " " + intent.Type;
			var extras = intent.Extras;
			foreach (var pair in new[] { ("subject", Intent.ExtraSubject), ("text", Intent.ExtraText), ("email", Intent.ExtraEmail) })
			{
				var value = extras?.Get(pair.Item2);
				if (value != null)
					text += " " + pair.Item1 + "=" + ScreenText.Quote(value is string[] values ? string.Join(", ", values) : value.ToString());
			}
			var stream = extras?.Get(Intent.ExtraStream);
			var uris = stream as IEnumerable != null && !(stream is string) ? ((IEnumerable)stream).OfType<Android.Net.Uri>() : new[] { stream as Android.Net.Uri };
			foreach (var uri in uris.Where(x => x != null))
			{
				var path = Platform.LocalPath(uri);
				text += path != null && File.Exists(path)
					? " file " + ScreenText.Quote(System.IO.Path.GetFileName(path)) + " (" + new FileInfo(path).Length.ToString(CultureInfo.InvariantCulture) + " bytes)"
					: " file " + uri;
			}
			return text;
		}

		/// <summary>The request for a file or photo the app waits for, as the phone shows it, or null.</summary>
		internal static string PendingPick()
		{
			var request = Platform.PendingRequest;
			return request == null ? null : Describe(request.Intent) + " (pick PATH, pick for a blank photo, or pick cancel)";
		}
	}
}
