/*
 * Shows a model's images as swipeable full-screen pages with a black toolbar, and keeps the
 * toolbar title on the current page. Bind connects the model's image streams to ImagesData and its
 * loaded flag to the progress bar. Each new set of streams gets a fresh ImagePreviewPagerAdapter.
 * OffOnPublisher lets an image view switch pager scrolling off and back on during its own
 * gestures. Page changes and configuration changes reset every zoom and call InvokeInvalidateHack.
 * CurrentPage survives new image sets but is clamped to the last index.
 */
using System;
using System.IO;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	[NavigationBarBlack]
	public abstract class AbstractImagesPagingActivity<TModel> : BaseElbaActivity<TModel> where TModel : ElbaViewModel, IImagesPreviewModel
	{
		/// <summary>
		/// Backing array, created lazily as an empty array so the getter never returns null.
		/// </summary>
		private Stream[] imagesData;
		private View progressBar;
		private ElbaViewPager viewPager;
		private ImagePreviewPagerAdapter adapter;
		/// <summary>
		/// Stays false until a non-empty array has been applied, so the first real array is always
		/// applied even if the comparison helper would call it equal.
		/// </summary>
		private bool inited;
		/// <summary>
		/// Set for every array, including empty ones; PageChanged reads it to ignore swipes when
		/// there is nothing to page between.
		/// </summary>
		private int pagesCount;
		private TextView invalidateHackView;
		protected override bool ShowTopToolbarDivider => false;

        protected int CurrentPage
        {
			get;
            private set;
        }

        private Stream[] ImagesData
        {
			get { return imagesData ?? (imagesData = Array.Empty<Stream>()); }
            set
			{
				// The comparison is skipped before the first non-empty set, so an unchanged stream
				// list never rebuilds the adapter and resets the pager.
				if (inited && imagesData.IsContentEqualsByReference(value))
					return;
				imagesData = value;
				pagesCount = value.Length;
				// An empty array leaves any existing adapter and pager state untouched.
				if (value.Length == 0)
					return;
				// With one image, scrolling stays off and the publisher ignores every gesture
				// callback, so paging is never turned back on.
				var scrollEnabled = value.Length > 1;
				inited = true;
				adapter = new ImagePreviewPagerAdapter(LayoutInflater, value, new OffOnPublisher(viewPager, scrollEnabled));
				viewPager.Adapter = adapter;
				viewPager.ScrollEnabled = scrollEnabled;
                // Example: CurrentPage is 5 and three streams arrive, so it is clamped to 2 before
                // the pager moves there without animation.
                if (CurrentPage > value.Length - 1)
                    CurrentPage = value.Length - 1;
				viewPager.SetCurrentItem(CurrentPage, false);
			}
        }

		protected override int GetLayoutId() => Resource.Layout.activity_images_paging;
		protected override void OnActivityCreate()
		{
			viewPager = FindViewById<ElbaViewPager>(Resource.Id.viewPager);
			viewPager.SetBackgroundColor(Color.Black);
			progressBar = FindViewById(Resource.Id.progressBar);
			invalidateHackView = FindViewById<TextView>(Resource.Id.invalidateHackView);

			Toolbar.SetBackgroundColor(this.GetColorObjectCrossplatform(Resource.Color.black));
			Toolbar.SetTitleTextColor((int)this.GetColorObjectCrossplatform(Resource.Color.white));
		}

		/// <summary>
		/// The images come with the model once it has loaded them; the progress shows until then.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			viewPager.AddOnPageChangeListener(new ViewPagerSimpleOnPageChangeListener(PageChanged));
			binder.Bind(() => ImagesData, () => Model.ImagesStreams);
			binder.Bind(() => progressBar.Visibility, () => (!Model.Loaded).ToVisible());
		}

		private void PageChanged(int page)
		{
			// With fewer than two pages the title and zooms are left alone.
			if (pagesCount < 2)
				return;
			adapter?.ClearZooms();
            CurrentPage = page;
			Title = Model.GetPaginatorText(CurrentPage);
			InvokeInvalidateHack();
		}

		private void InvokeInvalidateHack()
		{
			// Puts the current millisecond into the view, so its text usually differs from the
			// last call and the view is laid out and redrawn again.
			invalidateHackView.Text = DateTime.Now.Millisecond.ToString();
		}

		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			adapter?.ClearZooms();
			InvokeInvalidateHack();
		}

		private class ViewPagerSimpleOnPageChangeListener : ViewPager.SimpleOnPageChangeListener
		{
			private readonly Action<int> pageChanged;
			public ViewPagerSimpleOnPageChangeListener(Action<int> pageChanged) => this.pageChanged = pageChanged;

			public override void OnPageSelected(int position)
			{
				base.OnPageSelected(position);
				pageChanged(position);
			}
		}

		/// <summary>
		/// Handed to every page's image view. When enabled is false, all four calls do nothing.
		/// </summary>
		private class OffOnPublisher : UI.TouchImageView.IOffOnPublisher
		{
			private readonly ElbaViewPager viewPager;
			private readonly bool enabled;

			public OffOnPublisher(ElbaViewPager viewPager, bool enabled)
			{
				this.viewPager = viewPager;
				this.enabled = enabled;
			}
			
			public void On()
			{
				if (!enabled) return;
				viewPager.ScrollEnabled = true;
			}

			public void OnLeftSlide()
			{
				if (!enabled) return;
				viewPager.ScrollEnabled = true;
			}

			public void OnRightSlide()
			{
				if (!enabled) return;
				viewPager.ScrollEnabled = true;
			}

			public void Off()
			{
				if (!enabled) return;
				viewPager.ScrollEnabled = false;
			}
		}
	}
}
