// Stand-in for Android.Text ISpanned, ISpannable, IEditable, SpannableString and SpannableStringBuilder (Mono.Android): text with spans attached to ranges.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Lang;

namespace Android.Text
{
	[Flags]
	public enum SpanTypes
	{
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		PointMarkMask = 51,
	}

	public interface ISpanned : ICharSequence
	{
		Java.Lang.Object[] GetSpans(int start, int end, Class type);

		int GetSpanStart(Java.Lang.Object tag);

		int GetSpanEnd(Java.Lang.Object tag);

		SpanTypes GetSpanFlags(Java.Lang.Object tag);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
	}

	public interface IGetChars : ICharSequence
	{
	}

	public interface IEditable : ISpannable, IGetChars
	{
		IEditable Replace(int st, int en, ICharSequence text);

		IEditable Delete(int st, int en);

		void SetFilters(IInputFilter[] filters);
	}

	public static class ICharSequenceExtensions
	{
		public static string SubSequence(this ICharSequence sequence, int start, int end)
		{
			return sequence.ToString().Substring(start, end - start);
		}
	}

	// The text and spans shared by SpannableString and SpannableStringBuilder.
	public abstract class SpannableBase : Java.Lang.Object, ISpannable
	{
		protected sealed class Span
		{
			public Java.Lang.Object What;
			public int Start;
			public int End;
			public SpanTypes Flags;
		}

		protected readonly StringBuilder text;
		protected readonly List<Span> spans = new List<Span>();

		protected SpannableBase(ICharSequence source) : this(source, 0, source == null ? 0 : source.Length())
		{
		}

		protected SpannableBase(ICharSequence source, int start, int end)
		{
			text = new StringBuilder(source == null ? "" : source.ToString().Substring(start, end - start));
			var spanned = source as ISpanned;
			if (spanned != null)
			{
				foreach (var what in spanned.GetSpans(start, end, null))
				{
					int s = Math.Max(spanned.GetSpanStart(what), start) - start;
					int e = Math.Min(spanned.GetSpanEnd(what), end) - start;
					spans.Add(new Span { What = what, Start = s, End = e, Flags = spanned.GetSpanFlags(what) });
				}
			}
		}

		public char CharAt(int index)
		{
			return text[index];
		}

		public int Length()
		{
			return text.Length;
		}

		public abstract ICharSequence SubSequenceFormatted(int start, int end);

		public override string ToString()
		{
			return text.ToString();
		}

		public virtual void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > text.Length || start > end)
				throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
			var existing = spans.FirstOrDefault(s => ReferenceEquals(s.What, what));
			if (existing != null)
				spans.Remove(existing);
			spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
		}

		public Java.Lang.Object[] GetSpans(int start, int end, Class type)
		{
			return spans.Where(s => (type == null || type.Type.IsInstanceOfType(s.What)) && s.Start <= end && s.End >= start
					&& !(s.Start != s.End && start != end && (s.Start == end || s.End == start)))
				.Select(s => s.What).ToArray();
		}

		public int GetSpanStart(Java.Lang.Object tag)
		{
			var span = spans.FirstOrDefault(s => ReferenceEquals(s.What, tag));
			return span == null ? -1 : span.Start;
		}

		public int GetSpanEnd(Java.Lang.Object tag)
		{
			var span = spans.FirstOrDefault(s => ReferenceEquals(s.What, tag));
			return span == null ? -1 : span.End;
		}

		public SpanTypes GetSpanFlags(Java.Lang.Object tag)
		{
			var span = spans.FirstOrDefault(s => ReferenceEquals(s.What, tag));
			return span == null ? 0 : span.Flags;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ICharSequence;
			return other != null && other.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}

	public class SpannableString : SpannableBase
	{
		public SpannableString(ICharSequence source) : base(source)
		{
		}

		public SpannableString(string source) : base(new Java.Lang.String(source))
		{
		}

		public override ICharSequence SubSequenceFormatted(int start, int end)
		{
			return new SpannableString(new SpannedView(this, start, end));
		}

		// A window on another spanned text, used to copy a range with its spans.
		sealed class SpannedView : Java.Lang.Object, ISpanned
		{
			readonly ISpanned source;
			readonly int start;
			readonly int end;

			public SpannedView(ISpanned source, int start, int end)
			{
				this.source = source;
				this.start = start;
				this.end = end;
			}

			public char CharAt(int index)
			{
				return source.CharAt(start + index);
			}

			public int Length()
			{
				return end - start;
			}

			public ICharSequence SubSequenceFormatted(int s, int e)
			{
				return source.SubSequenceFormatted(start + s, start + e);
			}

			public override string ToString()
			{
				return source.ToString().Substring(start, end - start);
			}

			public Java.Lang.Object[] GetSpans(int s, int e, Class type)
			{
				return source.GetSpans(start + s, start + e, type);
			}

			public int GetSpanStart(Java.Lang.Object tag)
			{
				return Math.Max(source.GetSpanStart(tag), start) - start;
			}

			public int GetSpanEnd(Java.Lang.Object tag)
			{
				return Math.Min(source.GetSpanEnd(tag), end) - start;
			}

			public SpanTypes GetSpanFlags(Java.Lang.Object tag)
			{
				return source.GetSpanFlags(tag);
			}
		}
	}

	public class SpannableStringBuilder : SpannableBase, IEditable
	{
		IInputFilter[] filters = new IInputFilter[0];

		// Told of every change, as a TextView's change watcher is.
		internal ITextChangeObserver Observer;

		public SpannableStringBuilder() : base(new Java.Lang.String(""))
		{
		}

		public SpannableStringBuilder(ICharSequence text) : base(text)
		{
		}

		public SpannableStringBuilder(string text) : base(new Java.Lang.String(text ?? ""))
		{
		}

		public SpannableStringBuilder(ICharSequence text, int start, int end) : base(text, start, end)
		{
		}

		public override ICharSequence SubSequenceFormatted(int start, int end)
		{
			return new SpannableStringBuilder(this, start, end);
		}

		public void SetFilters(IInputFilter[] filters)
		{
			// A null array throws ArgumentNullException here, where the library throws
			// IllegalArgumentException.
			this.filters = filters ?? throw new ArgumentNullException(nameof(filters));
		}

		public IEditable Append(ICharSequence text)
		{
			int length = Length();
			return Replace(length, length, text, 0, text.Length());
		}

		public SpannableStringBuilder Append(string text)
		{
			Append(new Java.Lang.String(text ?? ""));
			return this;
		}

		public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags)
		{
			return Append(new Java.Lang.String(text ?? ""), what, flags);
		}

		public SpannableStringBuilder Append(ICharSequence text, Java.Lang.Object what, SpanTypes flags)
		{
			int start = Length();
			Append(text);
			SetSpan(what, start, Length(), flags);
			return this;
		}

		public IEditable Delete(int st, int en)
		{
			return Replace(st, en, new Java.Lang.String(""), 0, 0);
		}

		public IEditable Replace(int st, int en, ICharSequence text)
		{
			return Replace(st, en, text, 0, text.Length());
		}

		// The edit goes through the filters first (each may rewrite or reject the new text), then watchers hear before and after it.
		public IEditable Replace(int st, int en, ICharSequence source, int start, int end)
		{
			if (st < 0 || en > Length() || st > en)
				throw new Java.Lang.IndexOutOfBoundsException("replace (" + st + " ... " + en + ") ends beyond length " + Length());
			foreach (var filter in filters)
			{
				var filtered = filter.FilterFormatted(source, start, end, this, st, en);
				if (filtered != null)
				{
					source = filtered;
					start = 0;
					end = filtered.Length();
				}
			}
			int before = en - st;
			int after = end - start;
			// Only the Observer hears the edit; TextWatcher objects set as spans are not called,
			// unlike the library's SpannableStringBuilder, which sends each change to the watcher
			// spans it holds.
			var observer = Observer;
			observer?.BeforeTextChanged(this, st, before, after);
			string inserted = source.ToString().Substring(start, end - start);
			text.Remove(st, before);
			text.Insert(st, inserted);
			int delta = after - before;
			foreach (var span in spans.ToArray())
			{
				span.Start = Move(span.Start, st, en, delta, after, (span.Flags & SpanTypes.PointMarkMask) == SpanTypes.InclusiveExclusive || (span.Flags & SpanTypes.PointMarkMask) == SpanTypes.InclusiveInclusive);
				span.End = Move(span.End, st, en, delta, after, (span.Flags & SpanTypes.PointMarkMask) == SpanTypes.ExclusiveInclusive || (span.Flags & SpanTypes.PointMarkMask) == SpanTypes.InclusiveInclusive);
				// A span squeezed to nothing is kept with zero length, while the library removes
				// ExclusiveExclusive spans that end up empty.
				if (span.End < span.Start)
					span.End = span.Start;
			}
			var sourceSpanned = source as ISpanned;
			if (sourceSpanned != null && !ReferenceEquals(sourceSpanned, this))
			{
				foreach (var what in sourceSpanned.GetSpans(start, end, null))
				{
					int s = Math.Max(sourceSpanned.GetSpanStart(what), start) - start + st;
					int e = Math.Min(sourceSpanned.GetSpanEnd(what), end) - start + st;
					spans.Add(new Span { What = what, Start = s, End = e, Flags = sourceSpanned.GetSpanFlags(what) });
				}
			}
			observer?.OnTextChanged(this, st, before, after);
			observer?.AfterTextChanged(this);
			return this;
		}

		static int Move(int position, int st, int en, int delta, int insertedLength, bool inclusive)
		{
			if (position < st)
				return position;
			if (position > en)
				return position + delta;
			if (position == st && st == en)
				return inclusive ? position : position + insertedLength;
			if (position == en)
				return position + delta;
			return st;
		}
	}

	// Receives the edits of an editable text, as a TextView does for its watchers.
	internal interface ITextChangeObserver
	{
		void BeforeTextChanged(ICharSequence s, int start, int count, int after);

		void OnTextChanged(ICharSequence s, int start, int before, int count);

		void AfterTextChanged(IEditable s);
	}
}
