// Stand-in for Android.Graphics.Rect, RectF, Point and PointF (Mono.Android): plain rectangles and points.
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

		public int Width()
		{
			return Right - Left;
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

	/// <summary>
	/// RectF keeps reference equality in this stub. Android's RectF compares its four edges.
	/// </summary>
	public class RectF : Java.Lang.Object
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public RectF(float left, float top, float right, float bottom)
		{
			Set(left, top, right, bottom);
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

	/// <summary>
	/// PointF keeps reference equality in this stub. Android's PointF compares X and Y.
	/// </summary>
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
	}
}
