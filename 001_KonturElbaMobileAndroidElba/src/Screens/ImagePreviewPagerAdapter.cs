/*
 * Pager adapter that makes one zoomable image page per stream and keeps every page it has made for
 * the adapter's lifetime. Each page's image view is given the same publisher so its gestures can
 * switch the pager's scrolling off and on. ClearZooms zooms out every page created so far.
 */
using Android.Support.V4.View;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView;

using Java.Lang;
using System.Collections.Generic;
using System.IO;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public class ImagePreviewPagerAdapter : PagerAdapter
	{
		private readonly LayoutInflater layoutInflater;
		private readonly Dictionary<int, View> views = new Dictionary<int, View>();
		private readonly List<TouchImageView> touchImageViews = new List<TouchImageView>();
		private readonly Stream[] items;
		private readonly IOffOnPublisher offOnPublisher;

		public ImagePreviewPagerAdapter(LayoutInflater layoutInflater, Stream[] items, IOffOnPublisher offOnPublisher)
		{
			this.layoutInflater = layoutInflater;
			this.items = items;
			this.offOnPublisher = offOnPublisher;
		}

		public override Object InstantiateItem(ViewGroup container, int position)
		{
			// A page already made for this position is returned as is and is not added to the
			// container again.
			if (views.ContainsKey(position))
				return views[position];

			var newView = layoutInflater.Inflate(Resource.Layout.item_image_preview, null, false);
			var touchImageView = newView.FindViewById<TouchImageView>(Resource.Id.touchImageView);
			touchImageView.SetImageStream(items[position]);
			touchImageView.canSlide = offOnPublisher;
			container.AddView(newView);
			// Views are cached by position and never removed, because DestroyItem leaves them in
			// the container.
			views.Add(position, newView);
			touchImageViews.Add(touchImageView);
			return newView;
		}

		public override void DestroyItem(ViewGroup container, int position, Object view)
		{
		}

		public override bool IsViewFromObject(View view, Object @object)
		{
			return view == @object;
		}

		public override int Count => items.Length;

		public void ClearZooms()
		{
			// Covers every page made so far, including those out of sight.
			foreach (var imageView in touchImageViews)
			{
				imageView.ZoomOut();
			}
		}
	}
}
