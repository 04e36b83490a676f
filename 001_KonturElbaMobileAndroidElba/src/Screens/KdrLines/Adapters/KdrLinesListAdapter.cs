/*
 * Feeds rows of KdrLineListViewData to a RecyclerView with sticky month headers. Each item's
 * ViewMode picks both the layout and the holder class, so a row is a normal line, a date row or a
 * sum row. Header grouping is keyed by the month and year of the line's date. A header shows only
 * the month name for the year captured at construction, and month with year otherwise. Colours are
 * read from resources in the constructor into static fields that the nested line holder uses when
 * it paints sums.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using System;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;
using System.Linq;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class KdrLinesListAdapter : ListSourceBaseListAdapter<KdrLineListViewData>, IStickyHeaderAdapter
    {
        /// <summary>
        /// These are static so the nested ViewHolder can read them. Every adapter construction
        /// overwrites them with colours resolved from the calling activity's resources.
        /// </summary>
        private static Color redColor;
        private static Color greenColor;
        /// <summary>
        /// Subtracted from the connection icon size, which is computed from the description line
        /// height in the ViewHolder constructor.
        /// </summary>
        private const int HaveConnectionImageWidthFixDp = 1;

        private readonly ILog log;
        /// <summary>
        /// Captured once when the adapter is built and passed to every header holder it creates.
        /// </summary>
        private readonly int currentYear;

        protected override bool AddRippleOnEveryCell => false;

        public KdrLinesListAdapter(
            Activity context, 
            ListSource<KdrLineListViewData> listSource, 
            ILog log) 
            : base(context, listSource, log)
        {
            redColor = new Color(context.GetColorCrossplatform(Resource.Color.red));
            greenColor = new Color(context.GetColorCrossplatform(Resource.Color.green));
            this.currentYear = DateTimeHelpers.Now.Year;
            this.log = log;
        }

        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            return new KdrLinesListHeaderViewHolder(activity.LayoutInflater.Inflate(
                Resource.Layout.x_kdr_line_header_item, parent, false), currentYear);
        }

        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // A position at or past Items.Count is ignored and leaves the header view as it was.
            if (position >= Items.Count)
                return;
            ((KdrLinesListHeaderViewHolder)viewHolder).UpdateData(Items[position]);
        }

        public string GetHeaderId(int position)
        {
            // Rows with the same month and year return the same key: the month number and the year
            // joined by an underscore, such as "3_" plus the year for a March line. An empty list
            // gives "EMPTY", and an out-of-range position gives an empty string instead of
            // throwing.
            try
            {
                return Items.Count == 0 ? "EMPTY" : Items[position].KdrLine.Date.Month + "_" + Items[position].KdrLine.Date.Year;
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }

        public override int GetItemViewType(int position)
        {
            // The ViewMode enum value doubles as the view type, which GetViewHolder and
            // GetItemLayoutId cast back. All three modes must stay covered in both switches, or
            // creating the row throws.
            return (int) Items[position].Mode;
        }

        public bool ItemHasHeader(int position)
        {
            // Every row belongs to a header group, and GetHeaderId decides which one.
            return true;
        }

        protected override BaseViewHolder<KdrLineListViewData> GetViewHolder(View view, int viewType)
        {
            switch ((KdrLineListViewData.ViewMode)viewType)
            {
                case KdrLineListViewData.ViewMode.Normal:
                    return new ViewHolder(view, log);
                case KdrLineListViewData.ViewMode.DateEquality:
                    return new DateViewHolder(view, log);
                case KdrLineListViewData.ViewMode.SumOfKdrsForGivenDate:
                    return new SumViewHolder(view, log);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override int GetItemLayoutId(int viewType)
        {
            switch ((KdrLineListViewData.ViewMode)viewType)
            {
                case KdrLineListViewData.ViewMode.Normal:
                    return Resource.Layout.x_kdr_line_item;
                case KdrLineListViewData.ViewMode.DateEquality:
                    return Resource.Layout.x_kdr_line_header;
                case KdrLineListViewData.ViewMode.SumOfKdrsForGivenDate:
                    return Resource.Layout.x_kdr_line_footer;
                default:
                    throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
            }
        }

        /// <summary>
        /// Row for the SumOfKdrsForGivenDate mode. It shows only the item's Sum, using the footer
        /// layout.
        /// </summary>
        private class SumViewHolder : BaseViewHolder<KdrLineListViewData>
        {
            private readonly MoneyTextView SumTextView;
            private readonly ILog log;

            public SumViewHolder(View view, ILog log) : base(view)
            {
                this.SumTextView = view.FindViewById<MoneyTextView>(Resource.Id.sum_text);
                this.log = log;
            }

            public override void UpdateData(KdrLineListViewData item)
            {
                SumTextView.Sum = item.Sum;
            }
        }

        /// <summary>
        /// Row for the DateEquality mode. It prints the item's Date text and marks search matches
        /// when any are given.
        /// </summary>
        private class DateViewHolder : BaseViewHolder<KdrLineListViewData>
        {
            private readonly SpecialTextView DateTextView;
            private readonly ILog log;

            public DateViewHolder(View itemView, ILog log) : base(itemView)
            {
                DateTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.date_text);
                this.log = log;
            }

            public override void UpdateData(KdrLineListViewData item)
            {
                DateTextView.Text = item.Date;
                if (item.HighlightedText.Any())
                {
                    DateTextView.SetHighlighedText(item.HighlightedText);
                }
            }
        }

        /// <summary>
        /// Full line row: the contractor, a short document name, the operation description with an
        /// optional link icon, and a signed, coloured sum.
        /// </summary>
        private class ViewHolder : BaseViewHolder<KdrLineListViewData>
        {
            private TextView ContractorTextView { get; }
            private TextView DocumentInformationTextView { get; }
            private MoneyTextView SumTextView { get; }
            private TextView DescriptionTextView { get; }

            /// <summary>
            /// Shared by every holder and built once, from the first holder's description line
            /// height.
            /// </summary>
            private static ImageSpan HaveConnectionImage;
            private readonly ILog log;

            public ViewHolder(View view, ILog log) : base(view)
            {
                SumTextView = view.FindViewById<MoneyTextView>(Resource.Id.sum_text);
                DescriptionTextView = view.FindViewById<TextView>(Resource.Id.descriprion_text);
                ContractorTextView = view.FindViewById<TextView>(Resource.Id.summary_text);
                DocumentInformationTextView = view.FindViewById<TextView>(Resource.Id.document_information);
                // The icon size is the description line height divided by 1.5, minus the fix
                // constant. For a 48-pixel line, (int)(48 / 1.5) - 1 = 31.
                if (HaveConnectionImage == null)
                {
                    HaveConnectionImage = ImageHelpers.MakeImageSpan(
                        view.Context,
                        Resource.Drawable.ic_in_out_join_24dp,
                        (int) (DescriptionTextView.LineHeight / 1.5)-HaveConnectionImageWidthFixDp);
                }

                this.log = log;
            }

            public override void UpdateData(KdrLineListViewData item)
            {
                SumTextView.Currency = item.CurrencySumbol;
                KdrLine kdrLine = item.KdrLine;
                ContractorTextView.Text = item.ContractorName;
                DocumentInformationTextView.Text = kdrLine?.GetDocumentVeryShortname();
                // Falls back to "Не указан" when there is no line or its operation description is
                // empty.
                DescriptionTextView.Text = kdrLine != null && kdrLine.OperationTypeDescription.IsFilled()
                    ? kdrLine.OperationTypeDescription
                    : "Не указан";
                // When the line has connected documents, two non-breaking spaces are appended and
                // the last one is covered by the link icon span, leaving a non-breaking gap before
                // the icon. For a 6-character description the builder is 8 characters long and the
                // span covers index 7 to 8.
                if (item.ConnectedDocumentsCount > 0)
                {
                    var spannable = new SpannableStringBuilder(DescriptionTextView.Text + "\u00A0\u00A0");
                    spannable.SetSpan(
                        HaveConnectionImage,
                        spannable.Length() - 1,
                        spannable.Length(),
                        0);
                    DescriptionTextView.TextFormatted = spannable;
                }

                if (kdrLine != null)
                {
                    // A credit is shown in red with its sum negated, so a credit of 500 reads as
                    // -500. Any other line is green and positive.
                    SumTextView.SetTextColor(kdrLine.IsCredit ? redColor : greenColor);
                    SumTextView.Sum = kdrLine.IsCredit ? -kdrLine.Sum : kdrLine.Sum;
                }
                ContractorTextView.Ellipsize = TextUtils.TruncateAt.End;
                ContractorTextView.SetMaxLines(1);
                // Search matches are marked in all four text fields only when the item carries
                // highlighted text.
                if (item.HighlightedText.Any())
                {
                    SumTextView.SetHighlighedText(item.HighlightedText);
                    ContractorTextView.SetHighlighedText(item.HighlightedText);
                    DocumentInformationTextView.SetHighlighedText(item.HighlightedText);
                    DescriptionTextView.SetHighlighedText(item.HighlightedText);
                }
            }
        }

        /// <summary>
        /// Sticky month header. It requires item.KdrLine to be set, and it leaves the year out for
        /// months of the year captured by the adapter.
        /// </summary>
        private class KdrLinesListHeaderViewHolder : RecyclerView.ViewHolder
        {
            private TextView MonthNameTextView { get; }
            private readonly int currentYear;

            public KdrLinesListHeaderViewHolder(View view, int currentYear) : base(view)
            {
                this.currentYear = currentYear;
                MonthNameTextView = view.FindViewById<TextView>(Resource.Id.date_text);
            }

            public void UpdateData(KdrLineListViewData item)
            {
                MonthNameTextView.Text = item.KdrLine.Date.Year == currentYear
                    ? item.KdrLine.Date.GetMonthName().Capitalize()
                    : item.KdrLine.Date.FormatMonthYear();
            }
        }
    }
}
