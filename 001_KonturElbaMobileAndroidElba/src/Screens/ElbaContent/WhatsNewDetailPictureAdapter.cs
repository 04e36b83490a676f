/*
 * Fills a list of picture pages, where each row shows an asset image, a caption and, on the last
 * page only, two optional buttons. The owning screen sets Items, the button flags and the two
 * click actions on the adapter. OnBindViewHolder passes the current flags and actions into each
 * recycled holder, and the holder's button handlers call whatever action it last received.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public class WhatsNewDetailPictureAdapter : RecyclerView.Adapter
    {
        private readonly LayoutInflater layoutInflater;
		private WhatsNewPictureViewData[] items;

		public WhatsNewDetailPictureAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        /// <summary>
        /// A null Items array counts as zero rows, so nothing is bound before data arrives.
        /// </summary>
        public override int ItemCount => Items?.Length ?? 0;

        public WhatsNewPictureViewData[] Items
        {
			get { return items; }
            // Only this setter calls NotifyDataSetChanged, so changing the flags or actions alone
            // does not redraw rows already on screen; those rows pick up the new values on their
            // next bind.
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }

        public string Title { get; set; }

        public Action TryClick { get; set; }

        public bool TryButtonVisible { get; set; }

		public Action AllItemsClick { get; set; }

		public bool AllItemsButtonVisible { get; set; }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
			// Guards against a position past the current array, and the holder then keeps what it
			// showed before.
			if (position >= Items.Length)
				return;

			var item = Items[position];
			((ViewHolderWhatsNewPicture)viewHolder).UpdateData(item, TryButtonVisible, TryClick, AllItemsButtonVisible, AllItemsClick);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
			return new ViewHolderWhatsNewPicture(layoutInflater.Inflate(Resource.Layout.item_whats_new_picture, parent, false), parent.Context);
        }

        private class ViewHolderWhatsNewPicture : RecyclerView.ViewHolder
        {
	        private readonly Android.Content.Context context;
	        private readonly SpecialTextView titleTextView;
	        private readonly Button tryButton;
	        private readonly Button allWhatsNewButton;
	        private readonly ImageView imageView;

	        private Action tryButtonClick;
	        private Action allWhatsNewButtonClick;

	        public ViewHolderWhatsNewPicture(View itemView, Android.Content.Context context) : base(itemView)
	        {
		        titleTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.WhatsNewPictureTextView);
		        tryButton = itemView.FindViewById<Button>(Resource.Id.TryButton);
		        allWhatsNewButton = itemView.FindViewById<Button>(Resource.Id.AllWhatsNewButton);
		        imageView = itemView.FindViewById<ImageView>(Resource.Id.WhatsNewPictureImageView);
		        this.context = context;

				// Each holder attaches its handlers once, and they call the field, so a rebind
				// swaps the action instead of stacking another handler; a null action makes the
				// click do nothing.
				tryButton.Click += (_, __) => tryButtonClick?.Invoke();
                allWhatsNewButton.Click += (_, __) => allWhatsNewButtonClick?.Invoke();
            }

            internal void UpdateData(WhatsNewPictureViewData item, bool tryButtonVisible, Action tryButtonAction = null, bool allItemsButtonVisible = false, Action allWhatsNewButtonAction = null)
            {
                var fileName = item.FileName;
				// The image is replaced only when a file name is given, and that name is opened
				// from the app's assets.
				if (fileName.IsFilled())
                {
	                var drawable = Drawable.CreateFromStream(context.Assets.Open(fileName), null);
	                imageView.SetImageDrawable(drawable);
                }

	            titleTextView.Text = item.Text;
	            titleTextView.IsVisible = item.Text.IsFilled();
	            // The first page gets a size 20 medium-weight heading, and the others get size 16
	            // regular text.
	            titleTextView.TextSize = item.IsFirst ? 20 : 16;
	            if (item.IsFirst)
	            {
		            FontHelpers.SetRobotoMedium(titleTextView);
	            }
	            else
	            {
		            FontHelpers.SetRobotoRegular(titleTextView);
	            }
	            // A button appears only on the last page and only when its flag is set: with three
	            // items and TryButtonVisible true, only position 2 shows the try button.
	            tryButton.Visibility = (item.IsLast && tryButtonVisible).ToVisible();
	            allWhatsNewButton.Visibility = (item.IsLast && allItemsButtonVisible).ToVisible();

                tryButtonClick = tryButtonAction;
	            allWhatsNewButtonClick = allWhatsNewButtonAction;
            }
        }
    }
}
