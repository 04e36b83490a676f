// Stand-in for Android.Manifest (Mono.Android): the permission names.
namespace Android
{
	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}
