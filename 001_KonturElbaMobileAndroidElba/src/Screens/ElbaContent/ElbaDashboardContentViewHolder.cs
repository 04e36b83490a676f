/*
 * Dashboard variant of the content card holder. It fills the label, the title and the YouTube
 * badge according to the item's type. It then either shows a fixed icon for the show-all and
 * show-courses entries or starts an image load from the item's link. Each rebind first cancels,
 * under BindSync, any load still running for the previous item, so a late result does not land on
 * the reused view.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;
using File = Java.IO.File;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public class ElbaDashboardContentViewHolder : ElbaBaseContentViewHolder
    {
        private readonly ImageView youtubeImageView;
        
        public ElbaDashboardContentViewHolder(View itemView, OnClickListener onClickListener, 
            IInternetImagesCache internetImagesCache, IUiThread uiThread) 
            : base(itemView, onClickListener, internetImagesCache, uiThread)
        {
            youtubeImageView = itemView.FindViewById<ImageView>(Resource.Id.i_elba_content_youtube);
        }
        
        public override void UpdateData(IContentItem item)
        {
            // A null item leaves the view showing whatever it was last bound to.
            if (item == null)
                return;
            
            // ShortTitle is preferred when present. Only the news and help-article cases below use
            // the title, each with a fixed label in the description; YouTube items show only the
            // badge, and any other type clears both texts.
            var title = item.ShortTitle ?? item.Title;
            
            (DescriptionTextView.Text,
                TitleTextView.Text,
                youtubeImageView.Visibility) =
                item switch
                {
                    NewsContentItem _ => ("новость", title, ViewStates.Gone),
                    HelpArticleContentItem _ => ("статья", title, ViewStates.Gone),
                    YoutubeContentItem _ => ((string)null, (string)null, ViewStates.Visible),
                    _ => ((string)null, (string)null, ViewStates.Gone),
                };

            lock (BindSync)
            {
                // This cancel also runs before the fixed-icon branches, so an image still loading
                // for the previous item cannot replace the icon.
                TokenSource?.Cancel();
            }

            if (item is ElbaContentShowAllItem)
            {
                ImageView.SetImageResource(Resource.Drawable.elba_icon_show_all_items);
                return;
            }
            
            if (item is ElbaContentShowCoursesItem)
            {
                ImageView.SetImageResource(Resource.Drawable.elba_icon_show_courses);
                return;
            }

            // The small image link is preferred, falling back to the full-size one.
            var imageLink = item.ImageLinkSmall ?? item.ImageLink;
            // With no image link, no load starts and the previous image is cleared.
            if (imageLink.IsFilled())
            {
                lock (BindSync)
                {
                    // Cancel, dispose and replace happen together under the lock, so only the
                    // newest token source is live when the new load starts.
                    TokenSource?.Cancel();
                    TokenSource?.Dispose();
                    TokenSource = new CancellationTokenSource();
                    _ = Task.Run(async () => await BindImage(imageLink, TokenSource.Token));
                }
            }
            else
            {
                ImageView.SetImageDrawable(null);
            }
        }
    }
}
