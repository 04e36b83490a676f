/*
 * Adapter for the news list: it supplies the row layout and a holder, and the base list adapter
 * does the rest. Each holder finds its title view once and writes the item's Title into it on
 * every update.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
	public class WhatsNewListAdapter : SimpleBaseListAdapter<WhatsNewViewData>
	{
		public WhatsNewListAdapter(LayoutInflater layoutInflater, WhatsNewViewData[] listSource)
			: base(layoutInflater, listSource)
		{
		}

		protected override int GetItemLayoutId()
		{
			return Resource.Layout.item_whats_news_list;
		}

		protected override BaseViewHolder<WhatsNewViewData> GetViewHolder(View view)
		{
			return new WhatsNewViewHolder(view);
		}

		private class WhatsNewViewHolder : BaseViewHolder<WhatsNewViewData>
		{
			private readonly TextView titleTextView;

			public WhatsNewViewHolder(View view) : base(view)
			{
				titleTextView = view.FindViewById<TextView>(Resource.Id.TitleTextView);
			}

	        protected override void UpdateData(WhatsNewViewData data)
	        {
				titleTextView.Text = data.Title;
	        }
		}		
	}
}
