// Stand-in for Android.Widget ImageView, ImageButton, ProgressBar, ViewSwitcher and ImageSwitcher (Mono.Android): the image, scale and progress a view holds.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget
{
	public class ImageView : View
	{
		Drawable drawable;
		ScaleType scaleType = ScaleType.FitCenter;
		Matrix matrix = new Matrix();
		ColorFilter colorFilter;

		public ImageView(Context context) : this(context, null)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("src", out value) || values.TryGetValue("srcCompat", out value))
			{
				int id = AttributeValues.ResolveReference(context, value, "drawable");
				if (id != 0)
					SetImageResource(id);
			}
			if (values.TryGetValue("scaleType", out value))
				scaleType = ScaleType.FromName(value) ?? scaleType;
			if (values.TryGetValue("adjustViewBounds", out value))
				AdjustViewBounds = AttributeValues.ParseBoolean(value, false);
		}

		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public virtual Drawable Drawable
		{
			get { return drawable; }
		}

		public virtual void SetImageResource(int resId)
		{
			drawable = resId == 0 ? null : Resources.GetDrawable(resId);
			RequestLayout();
		}

		public virtual void SetImageDrawable(Drawable drawable)
		{
			this.drawable = drawable;
			RequestLayout();
		}

		public virtual void SetImageBitmap(Bitmap bm)
		{
			SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
		}

		public virtual void SetScaleType(ScaleType scaleType)
		{
			this.scaleType = scaleType ?? throw new ArgumentNullException(nameof(scaleType));
		}

		/// <summary>
		/// Both sides copy, so editing the returned matrix changes nothing, and the scale type
		/// never shapes it; Android hands back its own draw matrix, worked out from the scale type
		/// unless that is MATRIX.
		/// </summary>
		public Matrix ImageMatrix
		{
			get { return new Matrix(matrix); }
			set { matrix = new Matrix(value); }
		}

		public bool AdjustViewBounds { get; private set; }

		public virtual void SetAdjustViewBounds(bool adjustViewBounds)
		{
			AdjustViewBounds = adjustViewBounds;
		}

		public bool CropToPadding { get; set; }

		/// <summary>
		/// The filter is only kept; nothing here applies it to the drawable, unlike Android, which
		/// tints the image with it.
		/// </summary>
		public void SetColorFilter(Color color, PorterDuff.Mode mode)
		{
			colorFilter = new PorterDuffColorFilter(color, mode);
		}

		public Android.Content.Res.ColorStateList ImageTintList { get; set; }

		public sealed class ScaleType : Java.Lang.Object
		{
			readonly string name;

			ScaleType(string name)
			{
				this.name = name;
			}

			public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
			public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
			public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
			public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
			public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
			public static ScaleType Center { get; } = new ScaleType("CENTER");
			public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
			public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");

			internal static ScaleType FromName(string xmlName)
			{
				switch (xmlName)
				{
					case "matrix": return Matrix;
					case "fitXY": return FitXy;
					case "fitStart": return FitStart;
					case "fitCenter": return FitCenter;
					case "fitEnd": return FitEnd;
					case "center": return Center;
					case "centerCrop": return CenterCrop;
					case "centerInside": return CenterInside;
					default: return null;
				}
			}

			public override string ToString()
			{
				return name;
			}
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Focusable = true;
			Clickable = true;
		}
	}

	public class ProgressBar : View
	{
		int progress;
		int max = 100;

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("max", out value))
				max = AttributeValues.ParseInt(value, 100);
			if (values.TryGetValue("progress", out value))
				progress = AttributeValues.ParseInt(value, 0);
			Indeterminate = !values.TryGetValue("indeterminate", out value) ? !values.ContainsKey("max") && !values.ContainsKey("progress") : AttributeValues.ParseBoolean(value, true);
			IndeterminateDrawable = new ColorDrawable(Color.Transparent);
		}

		public virtual bool Indeterminate { get; set; }

		public virtual Drawable IndeterminateDrawable { get; set; }

		public virtual int Progress
		{
			get { return Indeterminate ? 0 : progress; }
			set { SetProgress(value); }
		}

		public virtual void SetProgress(int progress)
		{
			// Clamps into 0..max, e.g. 150 with max 100 gives 100, and stores the value even while
			// indeterminate, where Android ignores the call; the stored value shows once
			// Indeterminate is turned off.
			this.progress = Math.Max(0, Math.Min(max, progress));
		}
	}

	public class ViewAnimator : FrameLayout
	{
		int whichChild;

		public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Android.Views.Animations.Animation InAnimation { get; set; }

		public Android.Views.Animations.Animation OutAnimation { get; set; }

		public void SetInAnimation(Context context, int resourceID)
		{
			InAnimation = AnimationUtils.LoadAnimation(context, resourceID);
		}

		public void SetOutAnimation(Context context, int resourceID)
		{
			OutAnimation = AnimationUtils.LoadAnimation(context, resourceID);
		}

		public int DisplayedChild
		{
			get { return whichChild; }
			set
			{
				// Wraps by modulo, so with 3 children a value of 5 gives 2; Android sends any
				// value at or past the count to 0 and any negative value to the last child.
				whichChild = ChildCount == 0 ? 0 : (value % ChildCount + ChildCount) % ChildCount;
				for (int i = 0; i < ChildCount; i++)
				{
					var child = GetChildAt(i);
					if (i == whichChild)
					{
						child.Visibility = ViewStates.Visible;
						if (InAnimation != null)
							child.StartAnimation(InAnimation);
					}
					else if (child.Visibility == ViewStates.Visible)
					{
						if (OutAnimation != null)
							child.StartAnimation(OutAnimation);
						child.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		public virtual void ShowNext()
		{
			DisplayedChild = whichChild + 1;
		}

		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView(child, index, @params);
			child.Visibility = ChildCount == 1 ? ViewStates.Visible : ViewStates.Gone;
		}
	}

	public class ViewSwitcher : ViewAnimator
	{
		public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		// The factory makes the two views the switcher turns between.
		public void SetFactory(IViewFactory factory)
		{
			AddView(factory.MakeView(), new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
			AddView(factory.MakeView(), new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
		}

		public View NextView
		{
			get { return GetChildAt(DisplayedChild == 0 ? 1 : 0); }
		}

		public interface IViewFactory : IJavaObject
		{
			View MakeView();
		}
	}

	public class ImageSwitcher : ViewSwitcher
	{
		public ImageSwitcher(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void SetImageResource(int resid)
		{
			var image = (ImageView)NextView;
			image.SetImageResource(resid);
			ShowNext();
		}

		public void SetImageDrawable(Drawable drawable)
		{
			var image = (ImageView)NextView;
			image.SetImageDrawable(drawable);
			ShowNext();
		}
	}
}
