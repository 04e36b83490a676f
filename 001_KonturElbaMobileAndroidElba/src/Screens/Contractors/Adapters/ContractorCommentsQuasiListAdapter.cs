/*
 * Builds one row per contractor comment, showing its date and text, and exposes two user actions.
 * A long press copies the comment text to the system clipboard, shows a short toast and sends an
 * analytics event. The delete button raises DeleteClick with that row's comment and leaves the
 * deletion itself to subscribers. Each GetView call inflates a new view.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using MobileContractorComment = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors.MobileContractorComment;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class ContractorCommentsQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;
        private readonly Activity context;
        private AnalyticsProvider analytics;

        /// <summary>
        /// Raised with the comment whose delete button was tapped; because of the null-conditional
        /// invoke, a tap does nothing when no one has subscribed.
        /// </summary>
        public event System.Action<MobileContractorComment> DeleteClick;

        public ContractorCommentsQuasiListAdapter(LayoutInflater layoutInflater, Activity context)
        {
            this.layoutInflater = layoutInflater;
            this.context = context;
            this.analytics = new AnalyticsProvider();
        }

        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.contractor_comments_list_item, null);
            var data = (MobileContractorComment)item;

            var date = view.FindViewById<TextView>(Resource.Id.ContractorCommentsDate);
            date.Text = data.Date.FormatDayMonthYear();

            var comment = view.FindViewById<TextView>(Resource.Id.ContractorCommentsText);
            comment.Text = data.Text;

            // The handler reads comment.Text at press time, so it copies whatever the TextView
            // shows at that moment.
            view.SetOnLongClickListener(new OnLongClickListener(_ =>
            {
                var clipboard = (ClipboardManager)context.ApplicationContext.GetSystemService(Context.ClipboardService);
                // The same text serves as both the clip label and its content.
                clipboard.PrimaryClip = ClipData.NewPlainText(comment.Text, comment.Text);
                Toast.MakeText(context, "Заметка скопирована", ToastLength.Short).Show();
                this.analytics.SendEvent("LongTap", "OnLabel", "");
            }));

            // The lambda captures this row's data, so each delete button reports its own comment.
            view.FindViewById<ImageButton>(Resource.Id.ContractorCommentsDelete).SetOnClickListener(new OnClickListener(_ => DeleteClick?.Invoke(data)));
            return view;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }
    }
}
