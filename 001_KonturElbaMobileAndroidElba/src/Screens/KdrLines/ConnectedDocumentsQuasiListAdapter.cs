/*
 * Builds one row per linked document for a QuasiList. Each row is a two-line layout: the left text
 * holds the document title, number and date, and the right text holds the linked amount against
 * the full amount. GetDividerLayoutId supplies no divider layout.
 */
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines
{
    public class ConnectedDocumentsQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public ConnectedDocumentsQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        /// <summary>
        /// The item is cast straight to ConnectedDocument, so an item of any other type throws
        /// InvalidCastException. A fresh view is inflated on every call, with a null root and no
        /// attaching to a parent.
        /// </summary>
        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.quasilist_item_kontur_two_lines, null, false);
            var document = (ConnectedDocument)item;
            var quasiLinesInfo = view.FindViewById<TextView>(Resource.Id.quasiLinesInfo);
            var quasilistRight = view.FindViewById<TextView>(Resource.Id.quasilistRight);
            // The first line reads as title, "№" and number. After the newline comes "от" ("from")
            // and the date formatted by DateTimeHelpers.
            quasiLinesInfo.Text = $"{document.Document.GetTitle()} №{document.Document.Number}\nот {DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(document.Document.Date)}";
            quasilistRight.TextFormatted = GetRelatedMoneyAndSum(document.ConnectedSum, document.RealSum);
            return view;
        }

        private SpannableStringBuilder GetRelatedMoneyAndSum(decimal relatedMoney, decimal sum)
        {
            // The linked and full sums are joined by a slash with thin spaces (U+2009) around it,
            // and another thin space comes before the ruble sign. GetRubAndCopecksText receives
            // "/" as the separator, and its result is appended after the "Связано " ("Linked ")
            // prefix.
            var value = $"{MoneyHelpers.FormatMoneyWithCopecksAndSpaces(relatedMoney, false)}\u2009/\u2009{MoneyHelpers.FormatMoneyWithCopecksAndSpaces(sum, false)}\u2009₽";
            var currencyTextView = new SpannableStringBuilder("Связано ");
            currencyTextView.Append(value.GetRubAndCopecksText("/"));
            return currencyTextView;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }
    }
}
