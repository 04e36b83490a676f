/*
 * Declares the app's private FileProvider and turns file paths into content URIs that other apps
 * can open once granted permission.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Shared;
using SimpleContainer;
using File = Java.IO.File;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    [ContentProvider(new[] { FILEPROVIDER }, Exported = false, GrantUriPermissions = true)]
    [MetaData("android.support.FILE_PROVIDER_PATHS", Resource = "@xml/file_paths")]
    public class ElbaFileProvider : Android.Support.V4.Content.FileProvider
    {
        // Must match the authority in the ContentProvider attribute, since GetUriForFile looks the
        // provider up by it.
        const string FILEPROVIDER = "com.kontur_elba.fileprovider";

        /// <summary>
        /// Получение внешнего пути к файлу из приватного
        /// </summary>
        public static Uri GetPublicPath(string privatePath)
        {
            return GetPublicPath(new File(privatePath));
        }

        /// <summary>
        /// Получение внешнего пути к файлу из приватного
        /// </summary>
        public static Uri GetPublicPath(File file)
        {
            // The file must lie under a directory listed in the file_paths resource; otherwise
            // FileProvider throws IllegalArgumentException.
            return GetUriForFile(ContextKeeper.Instance.SafetyGet(ContextGet.LoadResourceValues), FILEPROVIDER, file);
        }
    }
}
