// Stand-in for Android.Content.FileCreationMode (Mono.Android): how a private file or preferences file is opened.
using System;

namespace Android.Content
{
	[Flags]
	public enum FileCreationMode
	{
		Private = 0,
		Append = 32768,
	}
}
