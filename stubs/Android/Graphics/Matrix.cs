// Stand-in for Android.Graphics.Matrix (Mono.Android): a 3x3 affine transform with the pre/post operations.
using System;

namespace Android.Graphics
{
	public class Matrix : Java.Lang.Object
	{
		public const int MscaleX = 0;
		public const int MtransX = 2;
		public const int MscaleY = 4;
		public const int MtransY = 5;
		public const int Mpersp2 = 8;

		readonly float[] v = new float[9];

		public Matrix()
		{
			Reset();
		}

		public Matrix(Matrix src)
		{
			if (src == null)
				Reset();
			else
				Array.Copy(src.v, v, 9);
		}

		public void Reset()
		{
			Array.Clear(v, 0, 9);
			v[MscaleX] = v[MscaleY] = v[Mpersp2] = 1;
		}

		public bool IsIdentity
		{
			get { return v[0] == 1 && v[1] == 0 && v[2] == 0 && v[3] == 0 && v[4] == 1 && v[5] == 0 && v[6] == 0 && v[7] == 0 && v[8] == 1; }
		}

		public void GetValues(float[] values)
		{
			Array.Copy(v, values, 9);
		}

		static float[] Multiply(float[] a, float[] b)
		{
			var r = new float[9];
			for (int row = 0; row < 3; row++)
				for (int col = 0; col < 3; col++)
					r[row * 3 + col] = a[row * 3] * b[col] + a[row * 3 + 1] * b[3 + col] + a[row * 3 + 2] * b[6 + col];
			return r;
		}

		static float[] Translate(float dx, float dy)
		{
			return new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 };
		}

		static float[] Scale(float sx, float sy, float px, float py)
		{
			return new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 };
		}

		static float[] Rotate(float degrees, float px, float py)
		{
			double rad = degrees * Math.PI / 180;
			float sin = (float)Math.Sin(rad), cos = (float)Math.Cos(rad);
			if (degrees % 90 == 0)
			{
				sin = (float)Math.Round(sin);
				cos = (float)Math.Round(cos);
			}
			return new float[] { cos, -sin, sin * py + (1 - cos) * px, sin, cos, -sin * px + (1 - cos) * py, 0, 0, 1 };
		}

		void Post(float[] m)
		{
			Array.Copy(Multiply(m, v), v, 9);
		}

		void Pre(float[] m)
		{
			Array.Copy(Multiply(v, m), v, 9);
		}

		public void SetScale(float sx, float sy)
		{
			Array.Copy(Scale(sx, sy, 0, 0), v, 9);
		}

		public bool PostTranslate(float dx, float dy)
		{
			Post(Translate(dx, dy));
			return true;
		}

		public bool PostScale(float sx, float sy, float px, float py)
		{
			Post(Scale(sx, sy, px, py));
			return true;
		}

		public bool PostRotate(float degrees)
		{
			Post(Rotate(degrees, 0, 0));
			return true;
		}

		public bool Invert(Matrix inverse)
		{
			float det = v[0] * (v[4] * v[8] - v[5] * v[7]) - v[1] * (v[3] * v[8] - v[5] * v[6]) + v[2] * (v[3] * v[7] - v[4] * v[6]);
			// Only an exactly zero determinant counts as singular here. Android's Skia-based
			// invert also refuses a determinant that is merely near zero.
			if (det == 0)
				return false;
			var r = new float[9];
			r[0] = (v[4] * v[8] - v[5] * v[7]) / det;
			r[1] = (v[2] * v[7] - v[1] * v[8]) / det;
			r[2] = (v[1] * v[5] - v[2] * v[4]) / det;
			r[3] = (v[5] * v[6] - v[3] * v[8]) / det;
			r[4] = (v[0] * v[8] - v[2] * v[6]) / det;
			r[5] = (v[2] * v[3] - v[0] * v[5]) / det;
			r[6] = (v[3] * v[7] - v[4] * v[6]) / det;
			r[7] = (v[1] * v[6] - v[0] * v[7]) / det;
			r[8] = (v[0] * v[4] - v[1] * v[3]) / det;
			// A null inverse is accepted here, and only invertibility is reported. Android throws
			// a NullPointerException for it.
			if (inverse != null)
				Array.Copy(r, inverse.v, 9);
			return true;
		}

		public void MapPoints(float[] pts)
		{
			for (int i = 0; i + 1 < pts.Length; i += 2)
			{
				float x = pts[i], y = pts[i + 1];
				float w = v[6] * x + v[7] * y + v[8];
				pts[i] = (v[0] * x + v[1] * y + v[2]) / w;
				pts[i + 1] = (v[3] * x + v[4] * y + v[5]) / w;
			}
		}

		public bool MapRect(RectF rect)
		{
			var pts = new[] { rect.Left, rect.Top, rect.Right, rect.Top, rect.Right, rect.Bottom, rect.Left, rect.Bottom };
			MapPoints(pts);
			rect.Set(Math.Min(Math.Min(pts[0], pts[2]), Math.Min(pts[4], pts[6])), Math.Min(Math.Min(pts[1], pts[3]), Math.Min(pts[5], pts[7])),
				Math.Max(Math.Max(pts[0], pts[2]), Math.Max(pts[4], pts[6])), Math.Max(Math.Max(pts[1], pts[3]), Math.Max(pts[5], pts[7])));
			return v[1] == 0 && v[3] == 0 || v[0] == 0 && v[4] == 0;
		}

		public override bool Equals(object obj)
		{
			var m = obj as Matrix;
			if (m == null)
				return false;
			for (int i = 0; i < 9; i++)
				if (m.v[i] != v[i])
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			int h = 17;
			foreach (var f in v)
				h = h * 31 + f.GetHashCode();
			return h;
		}
	}
}
