// Stand-in for Android.Content.PM.ConfigChanges, ScreenOrientation, Permission and PackageInfoFlags (Mono.Android).
using System;

namespace Android.Content.PM
{
	/// <summary>
	/// Each enum declares only some of Android's members.
	/// </summary>
	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 16,
		KeyboardHidden = 32,
		Orientation = 128,
		ScreenLayout = 256,
		ScreenSize = 1024,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
	}
}
