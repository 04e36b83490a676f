/*
 * Turns money cards into dashboard rows. A card flagged as header becomes a title row, and any
 * other card becomes a balance row that shows its sum and currency through a MoneyTextView; no
 * divider layout is placed between rows.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.MainScreen;


namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class MoneyDashboardQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public MoneyDashboardQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var card = (MoneyCardItem)item;

            // Header cards use only Title; Sum and Currency are not read for them.
            if (card.IsHeader)
            {
                var headerView = layoutInflater.Inflate(Resource.Layout.MoneyDashboardCardHeaderItem, null);
                headerView.FindViewById<SpecialTextView>(Resource.Id.Title).Text = card.Title;
                return headerView;
            }

            var cardView = layoutInflater.Inflate(Resource.Layout.BalanceItem, null, false);
            var moneyView = cardView.FindViewById<MoneyTextView>(Resource.Id.SumTextView);

            moneyView.Sum = card.Sum;
            moneyView.Currency = card.Currency;

            return cardView;
        }

        public int? GetDividerLayoutId()
        {
            // Null means no divider view is put between rows.
            return null;
        }
    }
}
