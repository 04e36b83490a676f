/*
 * A tappable row control that inflates its own layout: a title, a money amount, an optional
 * caption underneath and a trailing arrow. Each public constructor calls Init, which finds the
 * child views and applies the XML attributes. Init ends by assigning SumMode, so the amount has
 * its colour from the moment the view is created. The amount is stored without its sign, and
 * direction is shown only by the SumMode colour. The JNI handle constructor skips Init and leaves
 * the child fields unset.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class TextButtonWithSumAndArrow : FrameLayout
	{
		private ImageView arrowImageView;
		private SpecialTextView titleTextView;
		private MoneyTextView moneyTextView;
		/// <summary>
		/// Backs only the getter; the colour that matters is applied to the money view in the
		/// setter.
		/// </summary>
		private SumMode sumMode;
		private SpecialTextView bottomAdditionalTextView;

		protected TextButtonWithSumAndArrow(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public TextButtonWithSumAndArrow(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Init(context, attrs);
		}

		public TextButtonWithSumAndArrow(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			Init(context, attrs);
		}

		public TextButtonWithSumAndArrow(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init(context, attrs);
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
			get => titleTextView.Ellipsize == TextUtils.TruncateAt.End && titleTextView.SingleLine;
			set
			{
				titleTextView.Ellipsize = value ? TextUtils.TruncateAt.End : null;
				titleTextView.SingleLine = value;
			}
		}


		public decimal? Sum
		{
			get => moneyTextView.Sum;
			// Only the magnitude is kept: -250.5 becomes 250.5. Null passes through unchanged.
			set => moneyTextView.Sum = value != null ? (decimal?)System.Math.Abs(value.Value) : null;
		}

		public bool ShowBottomText
		{
			get => bottomAdditionalTextView.IsVisible;
			set => bottomAdditionalTextView.IsVisible = value;
		}

		public string BottomText
		{
			get => bottomAdditionalTextView.Text;
			set => bottomAdditionalTextView.Text = value;
		}

		public SumMode SumMode
		{
			get => sumMode;
			set
			{
				sumMode = value;
				var context = moneyTextView.Context;
				// Each mode maps to one colour resource. An undefined enum value, such as a stray
				// integer from XML, throws here.
				switch (value)
				{
					case SumMode.TransactionAndPayment:
						moneyTextView.SetTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(context, Resource.Color.text_black));
						break;
					case SumMode.Income:
						moneyTextView.SetTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(context, Resource.Color.green));
						break;
					case SumMode.Expense:
						moneyTextView.SetTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(context, Resource.Color.red));
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(value), value, null);
				}
			}
		}

		private void Init(Context context, IAttributeSet attributSet = null)
		{
			LayoutInflater.From(context).Inflate(Resource.Layout.control_button_with_sum, this, true);
			titleTextView = FindViewById<SpecialTextView>(Resource.Id.text_button_title_text);
			arrowImageView = FindViewById<ImageView>(Resource.Id.text_button_arrow);
			moneyTextView = FindViewById<MoneyTextView>(Resource.Id.sum_text);
			bottomAdditionalTextView = FindViewById<SpecialTextView>(Resource.Id.bottom_additional_text);

			TypedArray styles = null;
			try
			{
				styles = context.ObtainStyledAttributes(attributSet, Resource.Styleable.TextButtonWithSumAndArrow);
				// The arrow defaults to shown. When it is off it becomes Invisible, which still
				// keeps its space in the layout.
				arrowImageView.Visibility = styles.GetBoolean(0, true) ? ViewStates.Visible : ViewStates.Invisible;

				// Indices follow this styleable's declared order: 0 arrow, 1 sum mode, 2 title, 3
				// text size.
				var text = styles.GetString(2);
				if (text != null)
				{
					titleTextView.Text = text;
				}

				titleTextView.SetTextSize(ComplexUnitType.Px, styles.GetDimensionPixelSize(3, (int)Resources.GetDimension(Resource.Dimension.normal_text)));
				// The raw integer is cast to the enum and goes through the SumMode setter, so an
				// unknown value makes Init throw. Text size is set before this line.
				SumMode = (SumMode)styles.GetInt(1, (int)SumMode.TransactionAndPayment);
			}
			finally
			{
				// Releases the TypedArray even if the SumMode setter threw.
				styles?.Recycle();
			}

			UIHelpersAndroid.AddClickRippleAnimation(this, context);
		}
	}
}
