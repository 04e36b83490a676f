/*
 * Builds one list row for a facture document item. Each call inflates a fresh
 * DocumentFactureListItem layout with no parent, casts the item, and fills in the name, sum,
 * product summary, recognition-error label and Rnpt text. The adapter keeps only the inflater and
 * supplies no divider layout.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    public class DocumentFactureQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public DocumentFactureQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.DocumentFactureListItem, null);
            // The cast throws if the adapter is handed any other item type.
            var data = (DocumentFactureListItem) item;
            view.FindViewById<TextView>(Resource.Id.Name).Text = data.Name;
            var moneyTextView = view.FindViewById<MoneyTextView>(Resource.Id.Sum);
            moneyTextView.Sum = data.Sum;
            // Visibility follows HaveSum, not whether Sum holds a value.
            moneyTextView.IsVisible = data.HaveSum;
            view.FindViewById<TextView>(Resource.Id.Products).Text = data.CountAndPrice;
            view.FindViewById<TextView>(Resource.Id.LabelRnptError).Visibility = data.IsRecognitionError.ToVisible();
            var rnpt = view.FindViewById<TextView>(Resource.Id.Rnpt);
            rnpt.Text = data.Rnpt;
            // The Rnpt line is shown only when its text passes IsFilled, so the row collapses for
            // items without it.
            rnpt.Visibility = data.Rnpt.IsFilled().ToVisible();
            return view;
        }

        public int? GetDividerLayoutId()
        {
            // Returning null supplies no divider layout id.
            return null;
        }
    }
}
