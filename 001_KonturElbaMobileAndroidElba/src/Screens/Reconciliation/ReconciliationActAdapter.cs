/*
 * RecyclerView adapter that shows ReconciliationActViewData items from a ListSource as rows of the
 * ReconciliationAct layout. Every view type uses the same layout and the same ViewHolder. Each
 * holder finds its four text views once, when it is created, and UpdateData fills them from an
 * item. The sum colour is chosen per item from its SumType by UIHelpersAndroid.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Reconciliation
{
    public class ReconciliationActAdapter : ListSourceBaseListAdapter<ReconciliationActViewData>
    {
        public ReconciliationActAdapter(Activity activity, ListSource<ReconciliationActViewData> listSource,
            ILog log=null) : base(activity, listSource, log)
        {
        }

        protected override BaseViewHolder<ReconciliationActViewData> GetViewHolder(View view, int viewType)
        {
            // viewType is ignored because there is only one kind of row.
            return new ViewHolder(view);
        }

        protected override int GetItemLayoutId(int viewType)
        {
            return Resource.Layout.ReconciliationAct;
        }

        public class ViewHolder : BaseViewHolder<ReconciliationActViewData>
        {
            readonly SpecialTextView stateTextView;
            readonly MoneyTextView sumTextView;
            readonly SpecialTextView descriptionTextView;
            readonly SpecialTextView dateTextView;

            public ViewHolder(View view) : base(view)
            {
                // The views are looked up once per inflated row and reused every time the holder
                // is bound to another item.
                stateTextView = view.FindViewById<SpecialTextView>(Resource.Id.stateTextView);
                sumTextView = view.FindViewById<MoneyTextView>(Resource.Id.sumTextView);
                descriptionTextView = view.FindViewById<SpecialTextView>(Resource.Id.descriptionTextView);
                dateTextView = view.FindViewById<SpecialTextView>(Resource.Id.dateTextView);
            }

            public override void UpdateData(ReconciliationActViewData item)
            {
                stateTextView.Text = item.StateText;
                sumTextView.Sum = item.Sum;
                descriptionTextView.Text = item.DescriptionText;
                dateTextView.Text = item.DatePeriod;
                var context = sumTextView.Context;
                // The colour is set on every update so that a reused row does not keep the colour
                // of the item it showed before.
                sumTextView.SetTextColor(UIHelpersAndroid.GetReconciliationSumColor(item.SumType, context));
            }
        }
    }
}
