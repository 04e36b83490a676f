/*
 * Lets the user attach a picked file, a picked image or a new camera photo, turning Android
 * activity results into awaitable tasks. The public attach methods launch a picker or camera
 * intent and await a completion source. SetResult receives the request code and result intent and
 * runs the matching handler on a worker thread. That handler copies the content into a memory
 * stream, re-encodes images as JPEG and completes the source. File and image picks share one
 * completion source; the camera keeps its own, plus the path of the temp file it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using Java.IO;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using ActivityFlags = Android.Content.ActivityFlags;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class FilesAttachService : IFilesAttachService
	{
		/// <summary>
		/// 1024 * 1024 * 100 = 104,857,600 bytes; a pick larger than this ends as FileIsLarge.
		/// </summary>
		private const int ONE_HUNDRED_MEGABYTES = 1024 * 1024 * 100;

		/// <summary>
		/// Request codes route SetResult to the handler for the intent that was started.
		/// </summary>
		private const int PICK_FILE_REQUEST_CODE = 144;
		private const int TAKE_PHOTO_REQUEST_CODE = 145;
		private const int PICK_IMAGE_REQUEST_CODE = 146;

		/// <summary>
		/// JPEG quality passed to Bitmap.Compress, on its 0 to 100 scale.
		/// </summary>
		private const int jpegCompressionRate = 93;
		private const string CAMERA_TMP_PICTURE = "tmp_picture";
		private const string CAMERA_TMP_PICTURE_EXTENSION = ".jpg";

		/// <summary>
		/// Shared by file and image picks, so only one pick can be pending at a time; each pick
		/// replaces it.
		/// </summary>
		private TaskCompletionSource<FileAttachResult> fileAttachTaskCompletionSource;
		private TaskCompletionSource<FileAttachResult> takePhotoTaskCompletionSource;

		private readonly IFileSharingPermissionChecker fileSharingPermissionChecker ;
		private readonly IFilesService filesService;
		private readonly Lazy<PinCodeService> pinCodeService;
		private Context Context => ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity);
		/// <summary>
		/// Set by GenerateTempFile and read back in SetTakePhotoResult to find the photo the camera
		/// wrote.
		/// </summary>
		private global::Android.Net.Uri currentCameraPath;

		public FilesAttachService(
			IFileSharingPermissionChecker fileSharingPermissionChecker,
			IFilesService filesService,
			Lazy<PinCodeService> pinCodeService)
		{
			this.fileSharingPermissionChecker = fileSharingPermissionChecker;
			this.filesService = filesService;
			this.pinCodeService = pinCodeService;
		}

		public async Task<FileAttachResult> AttachImage() =>
			await CreateIntentAttachFile("image/*", PICK_IMAGE_REQUEST_CODE);

		public async Task<FileAttachResult> AttachFile(FileAttachFileType[] fileTypes)
		{
			// Each file type expands to one or more MIME types; an unknown type throws before any
			// intent is started.
			var mimeTypes = fileTypes
				.SelectMany(ToMimeTypes)
				.ToArray();

			return await CreateIntentAttachFile("*/*", PICK_FILE_REQUEST_CODE, mimeTypes);
		}

		private static IEnumerable<string> ToMimeTypes(FileAttachFileType fileAttachFileType) => fileAttachFileType switch 
		{
			FileAttachFileType.Image => new[] { "image/*" },
			FileAttachFileType.Document => new[] { "application/pdf" },
			FileAttachFileType.MsWord => new[] { "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
			FileAttachFileType.Archive=> new[] { "application/zip", "application/rar"},
			_ => throw new ArgumentOutOfRangeException("Unknown FileAttachFileType"),
		};

		private async Task<FileAttachResult> CreateIntentAttachFile(string mimeType, int requestCode, params string[] extraMimeTypes)
		{
			// Read permission is awaited first; any denial, first or repeated, ends with a failure
			// result and no picker is shown.
			if (await fileSharingPermissionChecker.CanReadFile() != CheckingResult.Success)
			{
				return FileAttachResult.Fail("Пожалуйста предоставьте приложению права для чтения файлов");
			}

			fileAttachTaskCompletionSource = new TaskCompletionSource<FileAttachResult>();
			var intent = new Intent(Intent.ActionGetContent)
				.SetType(mimeType);
				
			if (!extraMimeTypes.IsEmpty())
			{
				intent.PutExtra(Intent.ExtraMimeTypes, extraMimeTypes);
			}

			intent = Intent.CreateChooser(intent, "Выберите приложение");

			StartActivityForResult(intent, requestCode);
			var result = await fileAttachTaskCompletionSource.Task;
			return result;
		}

		public async Task<FileAttachResult> AttachCameraPhoto()
		{
			takePhotoTaskCompletionSource = new TaskCompletionSource<FileAttachResult>();
			
			var file = GenerateTempFile();
			
			// The camera app writes through a content URI from the file provider, and the grant
			// flags let it write there. The file URI kept in currentCameraPath is used later to
			// read the photo back.
			var filePath = ElbaFileProvider.GetPublicPath(file);

			var intent = new Intent(MediaStore.ActionImageCapture)
				.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission)
				.PutExtra(MediaStore.ExtraOutput, filePath);

			StartActivityForResult(intent, TAKE_PHOTO_REQUEST_CODE);

			return await takePhotoTaskCompletionSource.Task;
		}

		private global::Java.IO.File GenerateTempFile()
		{
			// The app-specific external pictures directory is created if needed. CreateTempFile
			// puts a generated number between the prefix and the .jpg suffix, so each photo gets
			// its own empty file.
			var externalFilesDir = Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures);
			filesService
				.CreateDirectory(externalFilesDir.AbsolutePath, FileStorageMode.External);

			var file = global::Java.IO.File.CreateTempFile(
				CAMERA_TMP_PICTURE,
				CAMERA_TMP_PICTURE_EXTENSION,
				externalFilesDir);
			currentCameraPath = global::Android.Net.Uri.FromFile(file);
			return file;
		}

		private void StartActivityForResult(Intent intent, int request)
		{
			// The pin-code service is told a file selection is under way before the external
			// activity is launched.
			pinCodeService.Value.FileSelecting = true;
			ActivityKeeper.Instance.Activity
				.StartActivityForResult(intent, request);
		}

		public async Task SetResult(int requestCode, Intent data)
		{
			// Handlers run on a worker thread because they copy, decode and re-encode file
			// content. Any exception becomes a failure on the source that matches the request
			// code. TrySetResult keeps this from throwing when the handler had already completed
			// the source; unknown codes do nothing.
			await Task.Run(() =>
				{
					try
					{
						switch (requestCode)
						{
							case PICK_FILE_REQUEST_CODE: SetAttachFileResult(data); break;
							case PICK_IMAGE_REQUEST_CODE: SetAttachImageResult(data); break;
							case TAKE_PHOTO_REQUEST_CODE: SetTakePhotoResult(); break;
						};
					}
					catch (Exception)
					{
						if (requestCode == TAKE_PHOTO_REQUEST_CODE)
						{
							takePhotoTaskCompletionSource?.TrySetResult(FileAttachResult.Fail("Не удалось сделать фото"));
						}
						else if (requestCode == PICK_FILE_REQUEST_CODE || requestCode == PICK_IMAGE_REQUEST_CODE)
						{
							fileAttachTaskCompletionSource?.TrySetResult(FileAttachResult.Fail("Файл не загружен"));
						}
					}
				}
			);
		}

		private void SetAttachFileResult(Intent data)
		{
			// A null stream means GetFileStream has already completed the source with a cancel or
			// failure result.
			var stream = GetFileStream(data);
			if (stream is null)
			{
				return;
			}

			var fileName = GetFileName(data.Data);
			// Only files whose name looks like an image are rotated and recompressed; other files
			// pass through as copied.
			if (fileName.FileNameIsImage())
			{
				stream = GetRotatedAndCompressedImage(stream);
			}

			fileAttachTaskCompletionSource.SetResult(FileAttachResult.Success(stream, fileName));
		}

		private void SetAttachImageResult(Intent data)
		{
			var stream = GetFileStream(data);
			if (stream is null)
			{
				return;
			}

			// Image picks are always re-encoded as JPEG, whatever their original format, but keep
			// their original display name.
			var outputStream = GetRotatedAndCompressedImage(stream);

			var fileName = GetFileName(data.Data);
			fileAttachTaskCompletionSource.SetResult(FileAttachResult.Success(outputStream, fileName));
		}

		private Stream GetRotatedAndCompressedImage(Stream imageStream)
		{
			// RotateImage decodes the stream into a bitmap, which is then written as JPEG into a
			// new memory stream.
			var bitmap = imageStream.RotateImage();

			var outputStream = new MemoryStream();
			bitmap.Compress(Bitmap.CompressFormat.Jpeg, jpegCompressionRate, outputStream);

			return outputStream;
		}

		private void SetTakePhotoResult()
		{
			var imagePath = currentCameraPath.Path;
			// A missing file ends as a failure. An existing but empty file counts as a cancel: the
			// temp file is created empty before the camera starts, so it stays empty unless a
			// photo was written.
			if (imagePath.IsNotFilled() || !filesService.Exist(imagePath, FileStorageMode.External))
			{
				takePhotoTaskCompletionSource.SetResult(FileAttachResult.Fail("Не удалось сделать фото"));
				return;
			}

			if (filesService.GetFileSize(currentCameraPath.Path, FileStorageMode.External) <= 0)
			{
				takePhotoTaskCompletionSource.SetResult(FileAttachResult.Cancel());
				return;
			}

			// The bitmap is disposed after compression. The name is image_ followed by the local
			// date and time, with a .jpg extension.
			using var image = currentCameraPath.Path.RotateImage();
			var data = image.Compress(Bitmap.CompressFormat.Jpeg, jpegCompressionRate);
			var fileName = $"image_{DateTime.Now:yyyyMMdd_HH_mm_ss}.jpg";
			var result = FileAttachResult.Success(data, fileName);

			takePhotoTaskCompletionSource.SetResult(result);
		}

		private Stream GetFileStream(Intent data)
		{
			// A null intent ends as Cancel, a null URI as a failure and an oversized file as
			// FileIsLarge; each completes the source here and returns null.
			if (data is null)
			{
				fileAttachTaskCompletionSource.SetResult(FileAttachResult.Cancel());
				return null;
			}

			var uri = data.Data;
			if (uri is null)
			{
				fileAttachTaskCompletionSource.SetResult(FileAttachResult.Fail("Файл не загружен"));
				return null;
			}

			var contentResolver = Context.ContentResolver;
			// When the size column can't be read, GetFileInfo yields 0, so the limit check passes
			// and the content is still copied.
			if (GetFileSize(contentResolver, uri) > ONE_HUNDRED_MEGABYTES)
			{
				fileAttachTaskCompletionSource.SetResult(FileAttachResult.FileIsLarge());
				return null;
			}

			Stream inputStream;

			if (IsFileVirtual(uri, Context, contentResolver))
			{
				inputStream = GetInputStreamForVirtualFile(contentResolver, uri);
				if (inputStream is null)
				{
					fileAttachTaskCompletionSource.SetResult(FileAttachResult.Fail("Сначала сохраните файл на телефон, а потом прикрепите его"));
					return null;
				}
			}
			else
			{
				inputStream = contentResolver.OpenInputStream(uri);
			}

			// The input stream is disposed once its whole content is in memory, so the result
			// doesn't depend on the provider's stream staying open.
			using (inputStream)
			{
				var outputStream = new MemoryStream();
				inputStream.CopyTo(outputStream);
				return outputStream;
			}
		}

		/// <summary>
		/// Detects virtual documents, which have no byte stream of their own and must be opened as
		/// a converted type.
		/// </summary>
		private static bool IsFileVirtual(global::Android.Net.Uri uri, Context context, ContentResolver contentResolver)
		{
			// DocumentsContract, used below, exists only from API 19, so older devices treat every
			// URI as a plain file.
			var apiLevelNeeded = 19; 
			if ((int) Build.VERSION.SdkInt < apiLevelNeeded)
			{
				return false;
			}

			if (!DocumentsContract.IsDocumentUri(context, uri))
			{
				return false;
			}
			var flags = GetFileInfo(contentResolver, uri, DocumentsContract.Document.ColumnFlags, x => x.GetInt(0))!;
			// The virtual flag is bit 9 of the document flags, 1 << 9 = 512; a failed query gives
			// 0 flags and so reads as not virtual.
			const int flagVirtualDocument = 1 << 9;
			return (flags & flagVirtualDocument) != 0;
		}

		private static Stream GetInputStreamForVirtualFile(ContentResolver contentResolver, global::Android.Net.Uri uri)
		{
			var mimeTypeFilter = GetFileMimeType(contentResolver, uri);

			// The document's own MIME type is the filter. The first stream type the provider can
			// convert it to is opened, and if there is none the method returns null.
			var openableMimeTypes = contentResolver.GetStreamTypes(uri, mimeTypeFilter);

			if (openableMimeTypes is null || openableMimeTypes?.Length < 1)
			{
				return null;
			}

			var afd = contentResolver.OpenTypedAssetFileDescriptor(uri, openableMimeTypes[0], null);

			return afd.CreateInputStream();
		}

		public static string GetFileMimeType(ContentResolver contentResolver, global::Android.Net.Uri uri)
		{
			return GetFileInfo(contentResolver, uri, DocumentsContract.Document.ColumnMimeType, x => x.GetString(0));
		}

		public string GetFileName(global::Android.Net.Uri uri)
		{
			return GetFileInfo(Context.ContentResolver, uri, OpenableColumns.DisplayName, x => x.GetString(0));
		}

		public static string GetFileName(ContentResolver contentResolver, global::Android.Net.Uri uri)
		{
			return GetFileInfo(contentResolver, uri, OpenableColumns.DisplayName, x => x.GetString(0));
		}

		private static long GetFileSize(ContentResolver contentResolver, global::Android.Net.Uri uri)
		{
			return GetFileInfo(contentResolver, uri, OpenableColumns.Size, x => x.GetLong(0));
		}

		/// <summary>
		/// Queries one column and reads the first row with the getter. No cursor, no rows or any
		/// exception yield default, which is null for names and MIME types and 0 for sizes and
		/// flags.
		/// </summary>
		private static T GetFileInfo<T>(ContentResolver contentResolver, global::Android.Net.Uri uri, string projection, Func<ICursor, T> getter)
		{
			try
			{
				var cursor = contentResolver.Query(uri, new[] { projection }, null, null, null);
				if (cursor is not null)
				{
					using (cursor)
					{
						if (cursor.MoveToFirst())
						{
							return getter(cursor);
						}
					}
				}
			}
			catch (Exception)
			{
				return default;
			}

			return default;
		}
	}
}
