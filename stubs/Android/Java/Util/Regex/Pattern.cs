// Stand-in for Java.Util.Regex Pattern and Matcher (Mono.Android): Java regular expressions run by .NET's engine.
using System.Text.RegularExpressions;

namespace Java.Util.Regex
{
	public sealed class Pattern : Java.Lang.Object
	{
		readonly System.Text.RegularExpressions.Regex regex;

		Pattern(string pattern)
		{
			Source = pattern;
			// .NET's engine parses the pattern, so Java-only syntax such as possessive quantifiers
			// (a*+) is not accepted.
			regex = new System.Text.RegularExpressions.Regex(pattern, RegexOptions.CultureInvariant);
		}

		internal string Source { get; }

		public static Pattern Compile(string regex)
		{
			return new Pattern(regex);
		}

		public Matcher Matcher(string input)
		{
			// Null input becomes empty here; Java throws.
			return new Matcher(regex, input ?? "");
		}

		public override string ToString()
		{
			return Source;
		}
	}

	public sealed class Matcher : Java.Lang.Object
	{
		readonly System.Text.RegularExpressions.Regex regex;
		readonly string input;
		Match current;
		int searchFrom;

		internal Matcher(System.Text.RegularExpressions.Regex regex, string input)
		{
			this.regex = regex;
			this.input = input;
		}

		// The next match after the previous one.
		public bool Find()
		{
			if (searchFrom > input.Length)
				return false;
			current = regex.Match(input, searchFrom);
			if (!current.Success)
			{
				searchFrom = input.Length + 1;
				return false;
			}
			searchFrom = current.Length == 0 ? current.Index + 1 : current.Index + current.Length;
			return true;
		}

		public string Group()
		{
			if (current == null || !current.Success)
				throw new Java.Lang.IllegalStateException("No match found");
			return current.Value;
		}
	}
}
