// Stand-in for Android.Graphics.Paint, Path, Canvas, Typeface, PorterDuff and filters (Mono.Android): drawing settings that are kept; drawing itself is inert.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		UnderlineText = 8,
		LinearText = 64,
	}

	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
	}

	public class Paint : Java.Lang.Object
	{
		public Paint()
		{
			Flags = PaintFlags.LinearText;
			Color = Color.Black;
			TextSize = 12;
			StrokeMiter = 4;
			CurrentStyle = Style.Fill;
			StrokeCap = Cap.Butt;
			StrokeJoin = Join.Miter;
		}

		public Paint(PaintFlags flags) : this()
		{
			Flags = flags;
		}

		public Paint(Paint paint)
		{
			Set(paint);
		}

		public void Set(Paint src)
		{
			Flags = src.Flags;
			Color = src.Color;
			TextSize = src.TextSize;
			StrokeWidth = src.StrokeWidth;
			StrokeMiter = src.StrokeMiter;
			CurrentStyle = src.CurrentStyle;
			StrokeCap = src.StrokeCap;
			StrokeJoin = src.StrokeJoin;
			Typeface = src.Typeface;
			xfermode = src.xfermode;
			colorFilter = src.colorFilter;
		}

		public PaintFlags Flags { get; set; }

		public bool AntiAlias
		{
			get { return (Flags & PaintFlags.AntiAlias) != 0; }
			set { Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		}

		public bool UnderlineText
		{
			get { return (Flags & PaintFlags.UnderlineText) != 0; }
			set { Flags = value ? Flags | PaintFlags.UnderlineText : Flags & ~PaintFlags.UnderlineText; }
		}

		public Color Color { get; set; }

		public float StrokeWidth { get; set; }

		public float StrokeMiter { get; set; }

		public Cap StrokeCap { get; set; }

		public Join StrokeJoin { get; set; }

		Style CurrentStyle { get; set; }

		public void SetStyle(Style style)
		{
			CurrentStyle = style;
		}

		public float TextSize { get; set; }

		public Typeface Typeface { get; set; }

		Xfermode xfermode;

		public Xfermode SetXfermode(Xfermode xfermode)
		{
			this.xfermode = xfermode;
			return xfermode;
		}

		ColorFilter colorFilter;

		public sealed class Style : Java.Lang.Object
		{
			readonly string name;

			Style(string name)
			{
				this.name = name;
			}

			public static Style Fill { get; } = new Style("FILL");
			public static Style Stroke { get; } = new Style("STROKE");

			public override string ToString()
			{
				return name;
			}
		}

		public sealed class Cap : Java.Lang.Object
		{
			readonly string name;

			Cap(string name)
			{
				this.name = name;
			}

			public static Cap Butt { get; } = new Cap("BUTT");
			public static Cap Round { get; } = new Cap("ROUND");

			public override string ToString()
			{
				return name;
			}
		}

		public sealed class Join : Java.Lang.Object
		{
			readonly string name;

			Join(string name)
			{
				this.name = name;
			}

			public static Join Miter { get; } = new Join("MITER");
			public static Join Round { get; } = new Join("ROUND");

			public override string ToString()
			{
				return name;
			}
		}
	}

	public class Path : Java.Lang.Object
	{
		readonly List<float[]> operations = new List<float[]>();

		public Path()
		{
		}

		public void MoveTo(float x, float y)
		{
			operations.Add(new[] { 0f, x, y });
		}

		public void LineTo(float x, float y)
		{
			operations.Add(new[] { 1f, x, y });
		}

		public void QuadTo(float x1, float y1, float x2, float y2)
		{
			operations.Add(new[] { 2f, x1, y1, x2, y2 });
		}

		public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			operations.Add(new[] { 3f, x1, y1, x2, y2, x3, y3 });
		}

		public void Close()
		{
			operations.Add(new[] { 8f });
		}
	}

	public class Canvas : Java.Lang.Object
	{
		Bitmap bitmap;
		int saveCount = 1;

		/// <summary>
		/// Any bitmap is accepted here. Android throws IllegalStateException when the bitmap is
		/// immutable.
		/// </summary>
		public Canvas(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public int Save()
		{
			return saveCount++;
		}

		/// <summary>
		/// Extra restores are silently ignored here. Android throws IllegalStateException for more
		/// restores than saves.
		/// </summary>
		public void Restore()
		{
			if (saveCount > 1)
				saveCount--;
		}

		/// <summary>
		/// Translate and the Draw methods have empty bodies, so the bitmap passed to the
		/// constructor is never changed. Android renders into it.
		/// </summary>
		public void Translate(float dx, float dy)
		{
		}

		public void DrawPath(Path path, Paint paint)
		{
		}

		public void DrawCircle(float cx, float cy, float radius, Paint paint)
		{
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
		}
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface(string family, TypefaceStyle style)
		{
			FamilyName = family;
			Style = style;
		}

		public string FamilyName { get; }

		public TypefaceStyle Style { get; }

		public bool IsBold
		{
			get { return (Style & TypefaceStyle.Bold) != 0; }
		}
		public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

		public static Typeface Create(string familyName, TypefaceStyle style)
		{
			return new Typeface(familyName ?? "sans-serif", style);
		}

		public static Typeface Create(Typeface family, TypefaceStyle style)
		{
			return new Typeface(family == null ? "sans-serif" : family.FamilyName, style);
		}
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			readonly string name;

			Mode(string name)
			{
				this.name = name;
			}
			public static Mode SrcIn { get; } = new Mode("SRC_IN");
			public static Mode DstIn { get; } = new Mode("DST_IN");
			public static Mode SrcAtop { get; } = new Mode("SRC_ATOP");

			public override string ToString()
			{
				return name;
			}
		}
	}

	public class Xfermode : Java.Lang.Object
	{
	}

	public class PorterDuffXfermode : Xfermode
	{
		public PorterDuffXfermode(PorterDuff.Mode mode)
		{
			Mode = mode;
		}

		public PorterDuff.Mode Mode { get; }
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
		{
			Color = color;
			Mode = mode;
		}

		public Color Color { get; }

		public PorterDuff.Mode Mode { get; }
	}
}
