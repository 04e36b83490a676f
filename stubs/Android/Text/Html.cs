// Stand-in for Android.Text.Html (Mono.Android): reads simple HTML into spanned text (links, bold, italic, underline, line breaks, paragraphs, font colours).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Text.Style;

namespace Android.Text
{
	[Flags]
	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		SeparatorLineBreakParagraph = 1,
	}

	public static class Html
	{
		public static ISpanned FromHtml(string source)
		{
			return FromHtml(source, FromHtmlOptions.ModeLegacy);
		}

		static readonly Regex token = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|([^<]+)|<", RegexOptions.Compiled);
		static readonly Regex attribute = new Regex(@"([a-zA-Z\-]+)\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.Compiled);

		sealed class Open
		{
			public string Tag;
			public int Start;
			public Dictionary<string, string> Attributes;
		}

		public static ISpanned FromHtml(string source, FromHtmlOptions flags)
		{
			var result = new SpannableStringBuilder();
			var stack = new List<Open>();
			bool compact = (flags & FromHtmlOptions.SeparatorLineBreakParagraph) != 0;
			foreach (Match m in token.Matches(source ?? ""))
			{
				if (m.Groups[4].Success)
				{
					string text = WebUtility.HtmlDecode(Regex.Replace(m.Groups[4].Value, @"\s+", " "));
					if (text.StartsWith(" ") && (result.Length() == 0 || result.CharAt(result.Length() - 1) == ' ' || result.CharAt(result.Length() - 1) == '\n'))
						text = text.Substring(1);
					result.Append(text);
					continue;
				}
				if (!m.Groups[2].Success)
				{
					result.Append("<");
					continue;
				}
				bool closing = m.Groups[1].Value == "/";
				string tag = m.Groups[2].Value.ToLowerInvariant();
				if (tag == "br")
				{
					result.Append("\n");
					continue;
				}
				if (!closing)
				{
					if (IsBlock(tag))
						BreakLine(result, compact ? 1 : 2);
					var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (Match a in attribute.Matches(m.Groups[3].Value))
						attributes[a.Groups[1].Value] = WebUtility.HtmlDecode(a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Success ? a.Groups[4].Value : a.Groups[5].Value);
					if (!m.Groups[3].Value.TrimEnd().EndsWith("/"))
						stack.Add(new Open { Tag = tag, Start = result.Length(), Attributes = attributes });
					continue;
				}
				int index = stack.FindLastIndex(o => o.Tag == tag);
				if (index < 0)
					continue;
				var open = stack[index];
				stack.RemoveAt(index);
				ApplySpan(result, open, result.Length());
				if (IsBlock(tag))
					BreakLine(result, compact ? 1 : 2);
			}
			for (int i = stack.Count - 1; i >= 0; i--)
				ApplySpan(result, stack[i], result.Length());
			return result;
		}

		static bool IsBlock(string tag)
		{
			return tag == "p" || tag == "div" || tag == "ul" || tag == "ol" || tag == "li" || tag == "blockquote" || (tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1]));
		}

		static void BreakLine(SpannableStringBuilder result, int count)
		{
			int length = result.Length();
			if (length == 0)
				return;
			int existing = 0;
			while (existing < length && result.CharAt(length - 1 - existing) == '\n')
				existing++;
			for (int i = existing; i < count; i++)
				result.Append("\n");
		}

		static void ApplySpan(SpannableStringBuilder result, Open open, int end)
		{
			if (end < open.Start)
				return;
			Java.Lang.Object span = null;
			string value;
			// Only a, b, strong, i, em, cite, dfn, u and font get a span; headings, blockquote,
			// big, small, sup, sub, tt and img get none here, while the library's Html styles each
			// of them.
			switch (open.Tag)
			{
				case "a":
					if (open.Attributes.TryGetValue("href", out value))
						span = new URLSpan(value);
					break;
				case "b":
				case "strong":
					span = new StyleSpan(TypefaceStyle.Bold);
					break;
				case "i":
				case "em":
				case "cite":
				case "dfn":
					span = new StyleSpan(TypefaceStyle.Italic);
					break;
				case "u":
					span = new UnderlineSpan();
					break;
				case "font":
					if (open.Attributes.TryGetValue("color", out value))
					{
						try
						{
							span = new ForegroundColorSpan(Color.ParseColor(value));
						}
						catch (ArgumentException)
						{
						}
					}
					break;
			}
			if (span != null && end > open.Start)
				result.SetSpan(span, open.Start, end, SpanTypes.ExclusiveExclusive);
		}
	}
}
