/*
 * A tappable row control that inflates its own layout: an optional leading image, a title, an
 * optional trailing arrow and a number badge. Each public constructor calls Init, which finds the
 * child views and then applies the XML attributes. The JNI handle constructor skips Init, so the
 * child view fields stay unset and the properties need one of the other constructors. After Init,
 * most properties pass values straight to the child views. Only the counter value and the disabled
 * flag are also kept in fields.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class TextButtonWithImageAndArrow : FrameLayout
	{
		private ImageView imageView;
		private ImageView arrowImageView;
		private SpecialTextView titleTextView;
		private TextView counter;
		/// <summary>
		/// Holds the raw number; the badge text can differ from it once the value reaches 100.
		/// </summary>
		private int counterValue;
		private bool counterDisabledColor;

		protected TextButtonWithImageAndArrow(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public TextButtonWithImageAndArrow(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Init(context, attrs);
		}

		public TextButtonWithImageAndArrow(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			Init(context, attrs);
		}

		public TextButtonWithImageAndArrow(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init(context, attrs);
		}

		public Drawable LeftImageDrawable
		{
			get => imageView.Drawable;
			set => imageView.SetImageDrawable(value);
		}

		public string Text
		{
			get => titleTextView.Text;
			set => titleTextView.Text = value;
		}

		public bool ShowArrow
		{
			get => arrowImageView.Visibility == Visibility;
			set => arrowImageView.Visibility = value.ToVisible();
		}

		public bool SingleLineWithEllipsize
		{
			// Reports true only when both end truncation and single-line mode are set, so setting
			// either one alone by another route reads as false.
			get => titleTextView.Ellipsize == TextUtils.TruncateAt.End && titleTextView.SingleLine;
			set
			{
				titleTextView.Ellipsize = value ? TextUtils.TruncateAt.End : null;
				titleTextView.SingleLine = value;
			}
		}

		public int CounterValue
		{
			get => counterValue;
			set
			{
				counterValue = value;
				// Values of 100 or more show a fixed overflow label: 7 shows "7" and 150 shows
				// "99+". Zero and negative values still get text, but the next line hides the
				// badge.
				counter.Text = value < 100 ? value.ToString() : "99+";
				counter.Visibility = (value > 0).ToVisible();
			}
		}

		public bool CounterDisabledColor
		{
			get => counterDisabledColor;
			set
			{
				counterDisabledColor = value;
				// The flag is inverted onto the badge's enabled state, so the colour comes from
				// whatever state-based styling the badge has.
				counter.Enabled = !value;
			}
		}

		private void Init(Context context, IAttributeSet attributSet = null)
		{
			LayoutInflater.From(context).Inflate(Resource.Layout.control_button, this, true);
			imageView = FindViewById<ImageView>(Resource.Id.text_button_image_view);
			titleTextView = FindViewById<SpecialTextView>(Resource.Id.text_button_title_text);
			arrowImageView = FindViewById<ImageView>(Resource.Id.text_button_arrow_imageview);
			counter = FindViewById<TextView>(Resource.Id.counter);

			TypedArray styles = null;
			try
			{
				styles = context.ObtainStyledAttributes(attributSet, Resource.Styleable.TextButtonWithImageAndArrow);
				// Styleable attributes are read by index (0 image, 1 arrow flag, 2 title, 3 text
				// size), so these indices must follow the declared attribute order. A missing
				// image gives -1, and that hides the image view.
				var imageResourceId = styles.GetResourceId(0, -1);
				var showImage = imageResourceId >= 0;
				if (showImage)
				{
					imageView.SetImageResource(imageResourceId);
				}

				imageView.Visibility = showImage.ToVisible();
				arrowImageView.Visibility = styles.GetBoolean(1, false).ToVisible();
				var text = styles.GetString(2);
				if (text != null)
				{
					titleTextView.Text = text;
				}

				// Falls back to the normal_text dimension, cast to whole pixels, and applies it in
				// Px units so it is not scaled a second time.
				titleTextView.SetTextSize(ComplexUnitType.Px, styles.GetDimensionPixelSize(3, (int)Resources.GetDimension(Resource.Dimension.normal_text)));
			}
			finally
			{
				// Recycling in finally releases the TypedArray even if reading throws. The null
				// check covers a failure inside ObtainStyledAttributes itself.
				styles?.Recycle();
			}

			UIHelpersAndroid.AddClickRippleAnimation(this, context);
		}
	}
}
