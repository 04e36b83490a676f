// Stand-in for Android.Net.Uri (Mono.Android): an immutable URI reference (scheme, authority, path).
using System;
using System.Linq;
using Android.OS;

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, IParcelable
	{
		public abstract string Scheme { get; }

		public abstract string Authority { get; }

		public abstract string Path { get; }

		public string LastPathSegment
		{
			get
			{
				var path = Path;
				if (string.IsNullOrEmpty(path))
					return null;
				var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				return segments.Length == 0 ? null : System.Uri.UnescapeDataString(segments[segments.Length - 1]);
			}
		}

		/// <summary>The same URI with its scheme in lower case.</summary>
		public Uri NormalizeScheme()
		{
			var scheme = Scheme;
			if (scheme == null || scheme == scheme.ToLowerInvariant())
				return this;
			return Parse(scheme.ToLowerInvariant() + ToString().Substring(scheme.Length));
		}

		public static Uri Parse(string uriString)
		{
			if (uriString == null)
				throw new ArgumentNullException(nameof(uriString));
			return new StringUri(uriString);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			if (file == null)
				throw new ArgumentNullException(nameof(file));
			// EscapeDataString also encodes characters such as ! ( ) * and ', which Android's
			// Uri.fromFile leaves as they are.
			return new StringUri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
		}

		public override bool Equals(object obj)
		{
			var other = obj as Uri;
			return other != null && other.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		sealed class StringUri : Uri
		{
			readonly string text;
			readonly string scheme;
			readonly string authority;
			readonly string path;

			public StringUri(string text)
			{
				this.text = text;
				int hash = text.IndexOf('#');
				var main = hash >= 0 ? text.Substring(0, hash) : text;
				int colon = main.IndexOf(':');
				int firstSeparator = main.IndexOfAny(new[] { '/', '?', '#' });
				var rest = main;
				if (colon > 0 && (firstSeparator < 0 || colon < firstSeparator))
				{
					scheme = main.Substring(0, colon);
					rest = main.Substring(colon + 1);
				}
				if (scheme != null && !rest.StartsWith("/", StringComparison.Ordinal))
				{
					// Opaque ("mailto:a@b", "tel:123"): no authority or path.
					return;
				}
				if (rest.StartsWith("//", StringComparison.Ordinal))
				{
					rest = rest.Substring(2);
					int end = rest.IndexOfAny(new[] { '/', '?' });
					// The authority is kept as written, with percent escapes left in; Android's
					// getAuthority returns the decoded authority.
					authority = end < 0 ? rest : rest.Substring(0, end);
					rest = end < 0 ? "" : rest.Substring(end);
				}
				int question = rest.IndexOf('?');
				path = System.Uri.UnescapeDataString(question >= 0 ? rest.Substring(0, question) : rest);
			}

			public override string Scheme
			{
				get { return scheme; }
			}

			public override string Authority
			{
				get { return authority; }
			}

			public override string Path
			{
				get { return path; }
			}

			public override string ToString()
			{
				return text;
			}
		}
	}
}
