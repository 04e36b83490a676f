/*
 * Fills a recycled content card from an IContentItem: a bold title, an optional description for
 * ElbaContentItem, and an image that comes either from a bundled drawable or from a remote link.
 * The base class supplies the views, the BindSync lock, the TokenSource field and BindImage. This
 * class decides which image source applies and cancels the previous remote load before starting a
 * new one.
 */
using System;
using Android.Runtime;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public class ElbaContentViewHolder : ElbaBaseContentViewHolder
    {
        public ElbaContentViewHolder(View itemView, OnClickListener onClickListener, IInternetImagesCache internetImagesCache, IUiThread uiThread)
            : base(itemView, onClickListener, internetImagesCache, uiThread)
        {
        }

        public override void UpdateData(IContentItem item)
        {
            TitleTextView.FontBold = true;
            TitleTextView.Text = item.Title;
            string localImageName = null;
            
            // Only ElbaContentItem carries a description and a local image name. For any other
            // item localImageName stays null, which sends control to the remote-link branch.
            if (item is ElbaContentItem elbaItem)
            {
                DescriptionTextView.Visibility = elbaItem.Description.IsFilled().ToVisible();
                DescriptionTextView.Text = elbaItem.Description;
                localImageName = elbaItem.LocalImage;
            }
            
            var imageLink = item.ImageLink;
            // A local drawable takes precedence over ImageLink. Any load that an earlier bind of
            // this holder started is cancelled under BindSync before the resource is set. The
            // method then returns before reaching the remote branch.
            if (localImageName.IsFilled())
            {
                lock (BindSync)
                {
                    TokenSource?.Cancel();
                }
                var imageId = ImageView.Context.Resources.GetIdentifier(localImageName, "drawable", ImageView.Context.PackageName);
                ImageView.SetImageResource(imageId);
                return;
            }

            if (imageLink.IsFilled())
            {
                // Each remote bind cancels and disposes the previous source and gives BindImage a
                // fresh token, so only the latest request for this holder keeps a live token.
                // BindImage runs on the thread pool, off the caller's thread.
                lock (BindSync)
                {
                    TokenSource?.Cancel();
                    TokenSource?.Dispose();
                    TokenSource = new System.Threading.CancellationTokenSource();
                    Task.Run(async() => { await BindImage(imageLink, TokenSource.Token); });
                }
            }
        }
    }
}
