// Stand-in for Android.Content.PM.PackageManager, PackageInfo, ApplicationInfo and ResolveInfo (Mono.Android): what is installed is the app itself, and the other apps a runner installed (by package name and the link schemes they open).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content.PM
{
	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();

		static readonly Dictionary<string, string[]> otherApps = new Dictionary<string, string[]>();

		internal PackageManager()
		{
		}

		/// <summary>Installs another app on the device: its package and the link schemes its activities open.</summary>
		internal static void Install(string packageName, string[] schemes)
		{
			lock (otherApps)
				otherApps[packageName] = schemes ?? new string[0];
		}

		internal static void Reset()
		{
			lock (otherApps)
				otherApps.Clear();
		}

		static bool IsOtherApp(string packageName)
		{
			lock (otherApps)
				return packageName != null && otherApps.ContainsKey(packageName);
		}

		/// <summary>The installed other app whose activities take the intent: the package it names, else the one that opens its link's scheme.</summary>
		static string OtherAppFor(Intent intent)
		{
			lock (otherApps)
			{
				if (intent.Package != null)
					return otherApps.ContainsKey(intent.Package) ? intent.Package : null;
				var scheme = intent.Data == null ? null : intent.Data.Scheme;
				foreach (var app in otherApps)
					if (scheme != null && Array.IndexOf(app.Value, scheme) >= 0)
						return app.Key;
			}
			return null;
		}

		/// <summary>The app's own package (version from the manifest, else the app assembly's version), or another app a runner installed; any other package is not installed.</summary>
		public PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
		{
			if (IsOtherApp(packageName))
				return new PackageInfo(packageName, "1.0", 1, GetApplicationInfo(packageName, 0));
			if (packageName != ResourceReader.PackageName)
				throw new NameNotFoundException(packageName);
			var manifest = ResourceReader.Manifest;
			ManifestVersion.Read(manifest, out string versionName, out int versionCode);
			if (versionName == null || versionCode == 0)
			{
				var assembly = ResourceReader.AppAssembly;
				var version = assembly == null ? new Version(1, 0) : assembly.GetName().Version ?? new Version(1, 0);
				versionName = versionName ?? version.Major + "." + version.Minor;
				if (versionCode == 0)
					versionCode = Math.Max(1, version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build));
			}
			return new PackageInfo(packageName, versionName, versionCode, GetApplicationInfo(packageName, 0));
		}

		public ApplicationInfo GetApplicationInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
		{
			if (packageName != ResourceReader.PackageName && !IsOtherApp(packageName))
				throw new NameNotFoundException(packageName);
			return new ApplicationInfo(packageName);
		}

		/// <summary>The app's activities that take the intent, then the installed other app's that does.</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, [GeneratedEnum] PackageInfoFlags flags)
		{
			var type = Components.ResolveActivity(intent);
			var result = new List<ResolveInfo>();
			if (type != null)
				result.Add(new ResolveInfo(type.FullName));
			var other = OtherAppFor(intent);
			if (other != null)
				result.Add(new ResolveInfo(other));
			return result;
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException()
			{
			}

			public NameNotFoundException(string name) : base(name)
			{
			}
		}

		static class ManifestVersion
		{
			public static void Read(System.Xml.Linq.XElement manifest, out string versionName, out int versionCode)
			{
				versionName = null;
				versionCode = 0;
				if (manifest == null)
					return;
				foreach (var attribute in manifest.Attributes())
				{
					if (attribute.Name.LocalName == "versionName")
						versionName = attribute.Value;
					else if (attribute.Name.LocalName == "versionCode")
						int.TryParse(attribute.Value, out versionCode);
				}
			}
		}
	}

	public class PackageInfo : Java.Lang.Object
	{
		internal PackageInfo(string packageName, string versionName, int versionCode, ApplicationInfo applicationInfo)
		{
			PackageName = packageName;
			VersionName = versionName;
			VersionCode = versionCode;
			ApplicationInfo = applicationInfo;
		}

		public string PackageName { get; }

		public string VersionName { get; }

		public int VersionCode { get; }

		public ApplicationInfo ApplicationInfo { get; }
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		internal ApplicationInfo(string packageName)
		{
			PackageName = packageName;
			Uid = 10000 + (packageName.GetHashCode() & 0x7fff);
		}

		public string PackageName { get; }

		public int Uid { get; }

		public bool Enabled
		{
			get { return true; }
		}
	}

	public class ResolveInfo : Java.Lang.Object
	{
		internal ResolveInfo(string name)
		{
			Name = name;
		}

		internal string Name { get; }
	}
}
