// Stand-in for Android.Util.Patterns (Mono.Android): the common patterns for addresses found in text.
using Java.Util.Regex;

namespace Android.Util
{
	public static class Patterns
	{
		const string Letter = "a-zA-Z0-9\u00A0-\uD7FF\uF900-\uFDCF\uFDF0-\uFFEF";
		const string Label = "[" + Letter + "](?:[" + Letter + "\\-]{0,61}[" + Letter + "])?";
		const string Host = "(?:(?:" + Label + "\\.)+[a-zA-Z\u00A0-\uD7FF\uF900-\uFDCF\uFDF0-\uFFEF]{2,63}|(?:\\d{1,3}\\.){3}\\d{1,3})";

		// An address with or without scheme (http, https, rtsp, ftp), host, optional port and path.
		public static Pattern WebUrl { get; } = Pattern.Compile(
			"(?<![" + Letter + "@\\-.])(?:(?:https?|rtsp|ftp)://(?:[^\\s/?#@:]+(?::[^\\s/?#@]*)?@)?)?" + Host + "(?::\\d{1,5})?(?:[/?#][^\\s]*)?(?![" + Letter + "])");
	}
}
