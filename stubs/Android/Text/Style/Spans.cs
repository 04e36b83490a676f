// Stand-in for Android.Text.Style (Mono.Android): the span objects text carries; they keep their settings (nothing is drawn), and a clickable span acts when tapped.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Text.Style
{
	public interface IUpdateAppearance : IJavaObject
	{
	}

	public interface IParcelableSpan : IJavaObject
	{
	}

	public abstract class CharacterStyle : Java.Lang.Object
	{
		protected CharacterStyle()
		{
		}

		public virtual void UpdateDrawState(TextPaint tp)
		{
		}
	}

	public abstract class MetricAffectingSpan : CharacterStyle
	{
	}

	public abstract class ClickableSpan : CharacterStyle, IUpdateAppearance
	{
		protected ClickableSpan()
		{
		}

		public abstract void OnClick(View widget);

		public override void UpdateDrawState(TextPaint ds)
		{
			ds.Color = new Color(ds.LinkColor);
			ds.UnderlineText = true;
		}
	}

	public class URLSpan : ClickableSpan, IParcelableSpan
	{
		public URLSpan(string url)
		{
			URL = url;
		}

		public string URL { get; }

		// Opens the address, as the platform does: a view intent started from the widget's context; an address without a
		// scheme (href='#') no activity handles, and the platform goes on.
		public override void OnClick(View widget)
		{
			if (string.IsNullOrEmpty(Android.Net.Uri.Parse(URL).Scheme))
				return;
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL));
			intent.PutExtra("com.android.browser.application_id", widget.Context.PackageName);
			widget.Context.StartActivity(intent);
		}
	}

	/// <summary>
	/// UnderlineSpan leaves the paint unchanged in this stub because it has no UpdateDrawState
	/// override. Android's UnderlineSpan turns on the paint's underline flag there.
	/// </summary>
	public class UnderlineSpan : CharacterStyle, IUpdateAppearance, IParcelableSpan
	{
		public UnderlineSpan()
		{
		}
	}

	/// <summary>
	/// Here the span only keeps its color. Android's ForegroundColorSpan also applies that color to
	/// the paint in UpdateDrawState.
	/// </summary>
	public class ForegroundColorSpan : CharacterStyle, IUpdateAppearance, IParcelableSpan
	{
		public ForegroundColorSpan(Color color)
		{
			ForegroundColor = color;
		}

		public Color ForegroundColor { get; }
	}

	public class BackgroundColorSpan : CharacterStyle, IUpdateAppearance, IParcelableSpan
	{
		public BackgroundColorSpan(Color color)
		{
			BackgroundColor = color;
		}

		public Color BackgroundColor { get; }
	}

	public class StyleSpan : MetricAffectingSpan, IParcelableSpan
	{
		public StyleSpan(TypefaceStyle style)
		{
			Style = style;
		}

		public TypefaceStyle Style { get; }
	}

	public interface ILeadingMarginSpan : IJavaObject
	{
	}

	public class BulletSpan : Java.Lang.Object, ILeadingMarginSpan, IParcelableSpan
	{
		public BulletSpan(int gapWidth)
		{
			GapWidth = gapWidth;
		}

		public int GapWidth { get; }
	}

	public enum SpanAlign
	{
		Bottom = 0,
		Baseline = 1,
	}

	public abstract class ReplacementSpan : MetricAffectingSpan
	{
	}

	public abstract class DynamicDrawableSpan : ReplacementSpan
	{
		protected DynamicDrawableSpan(SpanAlign verticalAlignment)
		{
			VerticalAlignment = verticalAlignment;
		}

		public SpanAlign VerticalAlignment { get; }

		public abstract Drawable Drawable { get; }
	}

	public class ImageSpan : DynamicDrawableSpan
	{
		readonly Drawable drawable;

		public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) : base(verticalAlignment)
		{
			this.drawable = drawable;
		}

		public override Drawable Drawable
		{
			get { return drawable; }
		}
	}
}
