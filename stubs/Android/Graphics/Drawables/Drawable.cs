// Stand-in for Android.Graphics.Drawables (Mono.Android): Drawable, ColorDrawable and BitmapDrawable keep their settings and sizes; nothing is drawn.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		Rect bounds = new Rect();

		protected Drawable()
		{
		}

		public static Drawable CreateFromStream(Stream @is, string srcName)
		{
			if (@is == null)
				return null;
			var bitmap = BitmapFactory.DecodeStream(@is);
			return bitmap == null ? null : new BitmapDrawable(bitmap);
		}

		public Rect Bounds
		{
			get { return bounds; }
			set { bounds = value ?? new Rect(); }
		}

		public void SetBounds(int left, int top, int right, int bottom)
		{
			bounds = new Rect(left, top, right, bottom);
		}

		public virtual int IntrinsicWidth
		{
			get { return -1; }
		}

		public virtual int IntrinsicHeight
		{
			get { return -1; }
		}

		public virtual int Alpha { get; set; } = 255;

		public virtual void SetAlpha(int alpha)
		{
			Alpha = alpha;
		}

		public virtual ColorFilter ColorFilter { get; private set; }

		public void SetColorFilter(Color color, PorterDuff.Mode mode)
		{
			ColorFilter = new PorterDuffColorFilter(color, mode);
		}

		public ColorStateList TintList { get; private set; }

		public virtual void SetTintList(ColorStateList tint)
		{
			TintList = tint;
		}

		public virtual Drawable Mutate()
		{
			return this;
		}

		int[] state = new int[0];

		public abstract void Draw(Canvas canvas);
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }

		public override int Alpha
		{
			get { return Color.A; }
			// This setter replaces the colour's own alpha. Android's ColorDrawable scales the base
			// alpha instead, so setting 255 on a 0x80 colour keeps 0x80.
			set { Color = new Color(Color.R, Color.G, Color.B, value); }
		}

		/// <summary>
		/// Both Draw overrides in this stub are empty. Android's ColorDrawable fills its bounds and
		/// BitmapDrawable paints its bitmap.
		/// </summary>
		public override void Draw(Canvas canvas)
		{
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public BitmapDrawable(Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; private set; }

		public override int IntrinsicWidth
		{
			get { return Bitmap == null ? -1 : Bitmap.Width; }
		}

		public override int IntrinsicHeight
		{
			get { return Bitmap == null ? -1 : Bitmap.Height; }
		}

		public override void Draw(Canvas canvas)
		{
		}
	}
}
