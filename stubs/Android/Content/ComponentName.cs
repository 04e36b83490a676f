// Stand-in for Android.Content.ComponentName (Mono.Android): names an app component (package and class).
using System;
using Android.Runtime;

namespace Android.Content
{
	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		/// <summary>
		/// A null context gives the app's package here, whereas Android throws
		/// NullPointerException.
		/// </summary>
		public ComponentName(Context pkg, Type cls)
		{
			PackageName = pkg == null ? ResourceReader.PackageName : pkg.PackageName;
			Type = cls;
			ClassName = cls == null ? null : cls.FullName;
		}

		public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls == null ? null : cls.Type)
		{
		}

		public string PackageName { get; }

		public string ClassName { get; }

		/// <summary>The managed type of the component, when known.</summary>
		internal Type Type { get; }

		public override string ToString()
		{
			return "ComponentInfo{" + PackageName + "/" + ClassName + "}";
		}

		public override bool Equals(object obj)
		{
			return obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;
		}

		public override int GetHashCode()
		{
			return (PackageName + "/" + ClassName).GetHashCode();
		}
	}
}
