/*
 * Shows facture line items as a reorderable list with a drag handle, and keeps each item's
 * Position equal to its index in Items. When the list is replaced or an item is moved,
 * InvalidatePositions rewrites Position on both the list item and its DocumentItem. Each bound row
 * carries its DocumentItem Id as a string Tag. The click and long-click listeners parse that Tag
 * back to a Guid and look up the matching item before raising OnClick or OnLongClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
	public class FactureDragAndDropListAdapter : DragAndDropBaseListAdapter<DocumentFactureListItem>
	{
		/// <summary>
		/// Raised from the Items setter only when a non-empty list is replaced by a longer one, not
		/// on the first fill.
		/// </summary>
		public event System.Action ItemAdded;

		public FactureDragAndDropListAdapter(Activity activity, IEnumerable<DocumentFactureListItem> listSource)
			: base(activity, listSource)
		{
		}

		protected override BaseViewHolder<DocumentFactureListItem> GetViewHolder(View view, int viewType)
		{
			return new FactureViewHolder(view);
		}

		protected override int GetItemLayoutId(int viewType) { return Resource.Layout.item_facture_document_v2; }

		protected override View GetDragView(BaseViewHolder<DocumentFactureListItem> holder)
		{
			// The drag image is the handle when the holder is a FactureViewHolder that found that
			// view; otherwise the whole row is the handle.
			return (holder as FactureViewHolder)?.DragImageView ?? holder.ItemView;
		}

		public override bool OnItemMove(int fromPosition, int toPosition)
		{
			var res = base.OnItemMove(fromPosition, toPosition);
			// Positions are rewritten after the base call, so they follow whatever order the move
			// leaves in Items.
			InvalidatePositions();
			return res;
		}

		protected override void InitClicks()
		{
			onClickListener = new OnClickListener(id =>
			{
				if (this.OnClick != null)
				{
					// The id comes from the row Tag set in FactureViewHolder.UpdateData; an id
					// with no matching item is ignored.
					var item = this.Items.FirstOrDefault(x => x.DocumentItem.Id == id);
					if (item != null)
					{
						this.OnClick(item);
					}
				}
			});
			onLongClickListener = new OnLongClickListener(id =>
			{
				if (this.OnLongClick != null)
				{
					var item = this.Items.FirstOrDefault(x => x.DocumentItem.Id == id);
					if (item != null)
					{
						this.OnLongClick(item);
					}
					// The long press counts as handled whenever a handler is attached, even if no
					// item matched. With no handler it returns false, so the view treats it as
					// unhandled.
					return true;
				}
				return false;
			});
		}

		private class OnClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private readonly System.Action<Guid> onClick;

			public OnClickListener(Action<Guid> onClick)
			{
				this.onClick = onClick;
			}

			public void OnClick(View v)
			{
				// Tag must hold a Guid string, as set when the row is bound; otherwise Guid.Parse
				// throws.
				onClick(Guid.Parse((string)v.Tag));
			}
		}

		private class OnLongClickListener : Java.Lang.Object, View.IOnLongClickListener
		{
			private readonly Func<Guid, bool> onClick;

			public OnLongClickListener(Func<Guid, bool> onClick)
			{
				this.onClick = onClick;
			}

			/// <summary>
			/// Wraps a plain action into the Func form and always reports the long click as
			/// handled.
			/// </summary>
			public OnLongClickListener(System.Action<Guid> onClick)
			{
				this.onClick = position => { onClick(position);
					return true;
				};
			}

			public bool OnLongClick(View v)
			{
				return onClick(Guid.Parse((string)v.Tag));
			}
		}

		public override List<DocumentFactureListItem> Items
		{
			get { return base.Items; }
			set
			{
				// This is computed before the assignment because base.Items changes below. For
				// example, 3 items replaced by 4 raises ItemAdded, while 0 replaced by 4, or 4
				// replaced by 4, does not.
				var needInvoke = base.Items != null && base.Items.Count > 0 && value.Count > base.Items.Count;
				base.Items = value;
				InvalidatePositions();
				if (needInvoke)
					ItemAdded?.Invoke();
			}
		}

		private void InvalidatePositions()
		{
			// Both positions are set to the index, so after any set or move, item i has Position
			// i.
			for (int i = 0; i < Items.Count; i++)
			{
				var item = Items[i];
				item.Position = i;
				item.DocumentItem.Position = i;
			}
		}

		private class FactureViewHolder : BaseViewHolder<DocumentFactureListItem>
		{
			private Android.Widget.TextView CaptionTextView { get; }
			private MoneyTextView MoneyTextView { get; }
			private Android.Widget.TextView CountAndPriceTextView { get; }
			private Android.Widget.TextView RecognitionErrorTextView { get; }
			private Android.Widget.TextView rnptTextView;
			public ImageView DragImageView { get; }

			public override void UpdateData(DocumentFactureListItem item, int position)
			{
				base.UpdateData(item, position);
				// Stores the Id so the shared click listeners can find this row's item.
				this.itemView.Tag = item.DocumentItem.Id.ToString();
			}

			public FactureViewHolder(View view) : base(view)
			{
				CaptionTextView = view.FindViewById<Android.Widget.TextView>(Resource.Id.Caption);
				MoneyTextView = view.FindViewById<MoneyTextView>(Resource.Id.Sum);
				CountAndPriceTextView = view.FindViewById<Android.Widget.TextView>(Resource.Id.CountAndPrice);
				RecognitionErrorTextView = view.FindViewById<Android.Widget.TextView>(Resource.Id.RecognitionError);

				DragImageView = view.FindViewById<ImageView>(Resource.Id.DragImage);
				DragImageView = view.FindViewById<ImageView>(Resource.Id.DragImage);
				rnptTextView = view.FindViewById<Android.Widget.TextView>(Resource.Id.RNPT);
			}

			public override void UpdateData(DocumentFactureListItem data)
			{
				CaptionTextView.Text = data.Name;
				MoneyTextView.Sum = data.Sum;
				MoneyTextView.IsVisible = data.HaveSum;
				CountAndPriceTextView.Text = data.CountAndPrice;
				RecognitionErrorTextView.Visibility = data.IsRecognitionError.ToVisible();

				rnptTextView.Text = data.Rnpt;
				// The RNPT line is hidden when Rnpt is not filled.
				rnptTextView.Visibility = StringHelpers.IsFilled(data.Rnpt).ToVisible();
			}
		}
	}
}
