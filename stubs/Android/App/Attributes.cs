// Stand-in for Android.App.ActivityAttribute, ServiceAttribute, IntentFilterAttribute, MetaDataAttribute, ContentProviderAttribute (Mono.Android): the manifest entries of components.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public ConfigChanges ConfigurationChanges { get; set; }

		public SoftInput WindowSoftInputMode { get; set; }

		public string Theme { get; set; }

		public bool HardwareAccelerated { get; set; }

		public bool MainLauncher { get; set; }

		public string Label { get; set; }

		public Type ParentActivity { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }

		public string Permission { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			// Null actions become an empty array in this stub, unlike Mono.Android, which throws
			// ArgumentNullException.
			Actions = actions ?? new string[0];
		}

		public string[] Actions { get; }

		public string[] Categories { get; set; }

		public string DataMimeType { get; set; }

		public string DataScheme { get; set; }

		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public string Resource { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ContentProviderAttribute : Attribute
	{
		public ContentProviderAttribute(string[] authorities)
		{
			// Null authorities become an empty array in this stub, unlike Mono.Android, which
			// throws ArgumentNullException.
			Authorities = authorities ?? new string[0];
		}

		public string[] Authorities { get; }

		public bool Exported { get; set; }

		public bool GrantUriPermissions { get; set; }
	}
}
