/*
 * Answers whether specific third-party apps are installed by mapping each known enum value to its
 * package name and asking the package manager about it.
 */
using System;
using Android.Content.PM;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class ApplicationsDetector : IApplicationsDetector
    {
        public bool HaveApplication(Applications application)
        {
            switch (application)
            {
                case Applications.CryptoPro:
                    return IsAppInstalled("ru.cryptopro.mydss");
                case Applications.YouTube:
                    return IsAppInstalled("com.google.android.youtube");
                case Applications.YandexMaps:
                    return IsAppInstalled("ru.yandex.yandexmaps");
                default:
                    // Enum values without a package mapping throw rather than report false.
                    throw new ArgumentOutOfRangeException(nameof(application), application, null);
            }
        }

        internal static bool IsAppInstalled(string applicationPackageName)
        {
            try
            {
                // GetPackageInfo throws a Java exception when the package is absent, which the
                // catch turns into false.
                var info = Android.App.Application.Context.PackageManager.GetPackageInfo(applicationPackageName, PackageInfoFlags.Activities);
                // An installed but disabled app also counts as not installed.
                return info.ApplicationInfo.Enabled;
            }
            catch (Java.Lang.Exception)
            {
                return false;
            }
        }
    }
}
