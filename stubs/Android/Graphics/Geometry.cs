// Stand-in for Android.Graphics.Rect, RectF, Point and PointF (Mono.Android): plain rectangles and points.
using System;

namespace Android.Graphics
{
	public sealed class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Set(left, top, right, bottom);
		}

		public Rect(Rect r)
		{
			if (r != null)
				Set(r.Left, r.Top, r.Right, r.Bottom);
		}

		public void Set(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public void Set(Rect src)
		{
			Set(src.Left, src.Top, src.Right, src.Bottom);
		}

		public int Width()
		{
			return Right - Left;
		}

		public int Height()
		{
			return Bottom - Top;
		}

		public bool IsEmpty
		{
			get { return Left >= Right || Top >= Bottom; }
		}

		public bool Contains(int x, int y)
		{
			return Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
		}

		public void Offset(int dx, int dy)
		{
			Left += dx;
			Right += dx;
			Top += dy;
			Bottom += dy;
		}

		public override bool Equals(object obj)
		{
			var r = obj as Rect;
			return r != null && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
		}

		public override int GetHashCode()
		{
			return ((Left * 31 + Top) * 31 + Right) * 31 + Bottom;
		}

		public override string ToString()
		{
			return "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
		}
	}

	public class RectF : Java.Lang.Object
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public RectF()
		{
		}

		public RectF(float left, float top, float right, float bottom)
		{
			Set(left, top, right, bottom);
		}

		public RectF(Rect r)
		{
			Set(r.Left, r.Top, r.Right, r.Bottom);
		}

		public void Set(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Width()
		{
			return Right - Left;
		}

		public float Height()
		{
			return Bottom - Top;
		}

		public bool Contains(float x, float y)
		{
			return Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
		}
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;

		public Point()
		{
		}

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public Point(Point src)
		{
			X = src.X;
			Y = src.Y;
		}

		public void Set(int x, int y)
		{
			X = x;
			Y = y;
		}

		public override bool Equals(object obj)
		{
			var p = obj as Point;
			return p != null && p.X == X && p.Y == Y;
		}

		public override int GetHashCode()
		{
			return X * 31 + Y;
		}
	}

	public class PointF : Java.Lang.Object
	{
		public float X;
		public float Y;

		public PointF()
		{
		}

		public PointF(float x, float y)
		{
			X = x;
			Y = y;
		}

		public PointF(Point p)
		{
			X = p.X;
			Y = p.Y;
		}

		public void Set(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void Set(PointF p)
		{
			X = p.X;
			Y = p.Y;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public void Offset(float dx, float dy)
		{
			X += dx;
			Y += dy;
		}
	}
}
