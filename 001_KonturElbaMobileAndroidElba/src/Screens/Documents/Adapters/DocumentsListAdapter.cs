/*
 * Feeds a RecyclerView of documents that mixes ordinary document rows with recognition rows, and
 * supports a multiselect mode. GetItemViewType sorts each item into type 0 for a document, or 1 to
 * 4 for a recognition row by whether it is first or last in its group. GetItemLayoutId and
 * GetViewHolder then turn that type into a layout and a holder set up for it. OnBindViewHolder
 * attaches click, long-click and checkbox handlers that depend on isActiveMultiselectMode and
 * report to the receiver given to SetActionModeReceiver. MultiselectModeIsActive switches the mode
 * and makes every row rebind.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
    using Android.App;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Support.V7.Widget;
    using Android.Text;
    using Android.Text.Style;
    using Android.Views;
    using Android.Widget;
    using System;
    using System.Linq;
    using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
    using Kontur.Elba.Mobile.AndroidElba.UI;
    using Kontur.Elba.Mobile.AndroidElba.UI.List;
    using Kontur.Elba.Mobile.Core.Business.Documents;
    using Kontur.Elba.Mobile.Core.Business.Helpers;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Logging;
    using Kontur.Elba.Mobile.Core.UI;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

    public class DocumentsListAdapter : ListSourceBaseListAdapter<DocumentViewData>
    {
        /// <summary>
        /// The flag is read during each bind, so a change reaches rows already on screen only when
        /// they are rebound, which MultiselectModeIsActive triggers.
        /// </summary>
        private bool isActiveMultiselectMode;
        /// <summary>
        /// The callback for selection changes and for starting multiselect mode stays null until
        /// SetActionModeReceiver is called.
        /// </summary>
        private OnClickSelectItem receiver;
        private readonly Activity context;

        public DocumentsListAdapter(Activity activity, ListSource<DocumentViewData> listSource, ILog log)
            : base(activity, listSource, log)
        {
            this.context = activity;
        }

        public void MultiselectModeIsActive(bool isActive)
        {
            this.isActiveMultiselectMode = isActive;
            // The flag is set at once, but the rebind of all ItemCount rows is posted to the UI
            // thread, because adapter notifications must come from that thread. Every row then
            // gets the listeners and checkbox visibility for the new mode.
            context.RunOnUiThread(
                () =>
                {
                    NotifyItemRangeChanged(0, ItemCount);
                });
        }

        protected override BaseListAdapter<DocumentViewData>.BaseViewHolder<DocumentViewData> GetViewHolder(
            View view,
            int type)
        {
            // The type codes come from GetItemViewType: 0 is a plain document, 1 the first item of
            // a recognition group, 3 the last, 4 an item that is both, and 2 or any other code a
            // middle item with no bold dividers.
            switch (type)
            {
                // The current year is captured when the holder is created, and its rows use it to
                // choose the short or the full date format.
                case 0: return new DocumentViewHolder(view, DateTimeHelpers.Now.Year);
                case 1: return new RecognitionViewHolder(view, TypeOfDocument.FirstRecognition);
                case 3: return new RecognitionViewHolder(view, TypeOfDocument.LastRecognition);
                case 4: return new RecognitionViewHolder(view, TypeOfDocument.FirstLastRecognition);
                default: return new RecognitionViewHolder(view, TypeOfDocument.DefaultRecognition);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            CheckBox checkBox;
            View itemView;
            // The cast uses the same IsRecognitionItem test that GetItemViewType used, so the
            // holder here is of the class made for this item's type.
            if (Items[position].IsRecognitionItem)
            {
                var documentsRecognitionHolder = (RecognitionViewHolder)viewHolder;
                checkBox = documentsRecognitionHolder.CheckBox;
                itemView = documentsRecognitionHolder.ItemView;
            }
            else
            {
                var documentViewHolder = (DocumentViewHolder)viewHolder;
                checkBox = documentViewHolder.checkBox;
                itemView = documentViewHolder.ItemView;
            }

            // Rows whose layout has no checkbox skip all selection wiring and get only the base
            // binding.
            if (checkBox != null && itemView != null)
            {
                // In multiselect mode a tap toggles the checkbox, and the checkbox's change
                // handler below records the selection; otherwise the base adapter's
                // onClickListener handles the tap.
                itemView.SetOnClickListener(this.isActiveMultiselectMode
                    ? new OnClickListener(_ => { checkBox.Checked = !checkBox.Checked; })
                    : this.onClickListener);

                // A long press in either mode asks the receiver to start multiselect mode and
                // flips this row's checkbox; without a receiver the long press does nothing.
                itemView.SetOnLongClickListener(new OnLongClickListener(_ =>
                {
                    if (this.receiver != null)
                    {
                        this.receiver.StartMultiselectMode();
                        checkBox.Checked = !checkBox.Checked;
                    }
                }));

                // View.Foreground exists only from API level 23, which is why the version check
                // comes first; in multiselect mode the row's foreground is cleared.
                if ((int)Build.VERSION.SdkInt >= 23 && this.isActiveMultiselectMode)
                {
                    itemView.Foreground = null;
                }

                checkBox.Visibility = this.isActiveMultiselectMode ? ViewStates.Visible : ViewStates.Gone;
                // The earlier handler is removed and the checked state is restored before the
                // handler below is attached on this bind.
                checkBox.SetOnCheckedChangeListener(null);
                // AdapterPosition is read here at bind time and again when the handler runs, so a
                // row that moves after binding still updates the item it now shows.
                checkBox.Checked = this.Items[viewHolder.AdapterPosition].IsSelected;
                // The handler replaces any earlier one on this checkbox. The handler also calls the
                // receiver without a null check, so a receiver must be set before any checkbox can
                // change.
                checkBox.SetOnCheckedChangeListener(new CheckedChangeListener(_ =>
                {
                    this.Items[viewHolder.AdapterPosition].IsSelected = checkBox.Checked;
                    this.receiver.OnClickSelectItem();
                }));
            }

            base.OnBindViewHolder(viewHolder, position);
        }

        /// <summary>
        /// This replaces any earlier receiver. Handlers on rows that were already bound read the
        /// field when they run, so they also use the new receiver.
        /// </summary>
        public void SetActionModeReceiver(OnClickSelectItem receiver)
        {
            this.receiver = receiver;
        }

        protected override int GetItemLayoutId(int viewType)
        {
            // Only type 0 gets the document layout. Every recognition type, 1 to 4 or any other
            // code, shares one layout, and the types differ only in their holder's divider flags.
            return viewType == 0 ? Resource.Layout.DocumentItem : Resource.Layout.DocumentRecognitionItem;
        }

        /// <summary>
        /// Worked example: an item that is both first and last gives 4, first only gives 1, last
        /// only gives 3, and neither gives 2. The both-case is tested first because an item with
        /// both flags would otherwise be reported as 1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (!Items[position].IsRecognitionItem)
            {
                return 0;
            }

            if (Items[position].IsFirstRecognizedItem && Items[position].IsLastRecognizedItem)
            {
                return 4;
            }

            if (Items[position].IsFirstRecognizedItem)
            {
                return 1;
            }

            return Items[position].IsLastRecognizedItem ? 3 : 2;
        }

        /// <summary>
        /// The interface is given through SetActionModeReceiver. OnClickSelectItem is called after
        /// each checkbox change, and StartMultiselectMode on a long press.
        /// </summary>
        public interface OnClickSelectItem
        {
            void OnClickSelectItem();

            void StartMultiselectMode();
        }

        /// <summary>
        /// The divider flags are fixed by the view type the holder was created for, since
        /// RecyclerView reuses a holder only for items of that same type.
        /// </summary>
        private class RecognitionViewHolder : BaseViewHolder<DocumentViewData>
        {
            public readonly CheckBox CheckBox;
            private readonly TextView statusTextView;
            private readonly TextView nameTextView;
            private readonly View topBoldDivider;
            private readonly View bottomBoldDivider;
            private readonly bool isTopBoldDividerVisible;
            private readonly bool isBottomBoldDividerVisible;

            public RecognitionViewHolder(View view, TypeOfDocument type)
                : base(view)
            {
                // Worked example: FirstRecognition shows only the top bold divider,
                // LastRecognition only the bottom one, FirstLastRecognition both, and
                // DefaultRecognition neither.
                switch (type)
                {
                    case TypeOfDocument.FirstLastRecognition:
                        isTopBoldDividerVisible = true;
                        isBottomBoldDividerVisible = true;
                        break;
                    case TypeOfDocument.FirstRecognition:
                        isTopBoldDividerVisible = true;
                        isBottomBoldDividerVisible = false;
                        break;
                    case TypeOfDocument.LastRecognition:
                        isTopBoldDividerVisible = false;
                        isBottomBoldDividerVisible = true;
                        break;
                    case TypeOfDocument.DefaultRecognition:
                        isTopBoldDividerVisible = false;
                        isBottomBoldDividerVisible = false;
                        break;
                }

                this.CheckBox = view.FindViewById<CheckBox>(Resource.Id.checkBox);
                this.topBoldDivider = view.FindViewById<View>(Resource.Id.topBoldDivider);
                this.bottomBoldDivider = view.FindViewById<View>(Resource.Id.bottomBoldDivider);
                this.statusTextView = view.FindViewById<TextView>(Resource.Id.statusTextView);
                this.nameTextView = view.FindViewById<TextView>(Resource.Id.nameTextView);
                view.AddClickRippleAnimation(view.Context);
                view.SetBackgroundColor(Color.White);
            }

            public override void UpdateData(DocumentViewData data)
            {
                // A divider that is hidden is made invisible and given zero height, so it takes no
                // space in the row.
                if (this.isTopBoldDividerVisible)
                {
                    this.topBoldDivider.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.topBoldDivider.Visibility = ViewStates.Invisible;
                    this.topBoldDivider.LayoutParameters.Height = 0;
                    if (!this.isBottomBoldDividerVisible)
                    {
                        this.bottomBoldDivider.LayoutParameters.Height = 0;
                    }
                }

                if (this.isBottomBoldDividerVisible)
                {
                    this.bottomBoldDivider.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.bottomBoldDivider.Visibility = ViewStates.Invisible;
                    this.bottomBoldDivider.LayoutParameters.Height = 0;
                    if (!this.isTopBoldDividerVisible)
                    {
                        this.topBoldDivider.LayoutParameters.Height = 0;
                    }
                }

                this.nameTextView.Text = data.RecognitionTitle;
                this.nameTextView.SetHighlighedText(data.HighlightedText);
                this.statusTextView.Text =
                    RecognitionDocumentsHelpers.GetRecognitionStateCaption(data.RecognitionData.Info);
                this.statusTextView.SetTextColor(
                    AndroidColors.GetRecognitionStatusColor(data.RecognitionData.Info));
            }
        }

        /// <summary>
        /// The holder keeps the year it was given at creation for formatting dates, and it exposes
        /// checkBox for the adapter's selection wiring.
        /// </summary>
        public class DocumentViewHolder : BaseViewHolder<DocumentViewData>
        {
            private readonly int currentYear;
            private readonly MoneyTextView sumTextView;
            private readonly TextView statusTextView;
            private readonly TextView descriptionTextView;
            private readonly TextView contractorNameTextView;
            private readonly TextView nameTextView;
            private readonly TextView numberAndDateTextView;
            private readonly TextView ndsTexView;
            public readonly CheckBox checkBox;
            private readonly View haveSentDocumentImageView;
            private readonly View haveConnectionImageView;
            private readonly View diadocImageView;

            public override void UpdateData(DocumentViewData data)
            {
                sumTextView.Sum = data.Sum;
                statusTextView.Text = data.Status;
                statusTextView.SetTextColor(
                    AndroidColors.GetDocumentStatusColor(data.Document));
                nameTextView.Text = data.Document.GetTitle();
                sumTextView.Visibility = data.Document.HaveSum().ToVisibleInvisibleMode();
                numberAndDateTextView.Text = "№" + data.Document.Number + " от " + GetFormattedDocumentDate(data.Document);
                contractorNameTextView.Text = data.ContractorName;
                contractorNameTextView.Visibility = data.HaveContractorName.ToVisible();
                descriptionTextView.Text = data.FirstItem;
                // Bulletin types hide the description line and every other type shows it, which
                // also undoes a hide left over from an earlier item when the holder is reused.
                if (data.Document.Type == MobileDocumentType.DiadocBulletin ||
                    data.Document.Type == MobileDocumentType.EdoBulletin)
                {
                    descriptionTextView.Visibility = ViewStates.Gone;
                }
                else
                {
                    descriptionTextView.Visibility = ViewStates.Visible;
                }

                // Payment types replace the status line with the ndsTexView line, which is shown
                // only when NdsSum is present and above zero; other types show the status and hide
                // that line.
                if (data.Document.Type == MobileDocumentType.Payment ||
                    data.Document.Type == MobileDocumentType.PaymentFromCustomer ||
                    data.Document.Type == MobileDocumentType.PaymentToSupplier)
                {
                    statusTextView.Visibility = ViewStates.Gone;
                    ndsTexView.Visibility = ViewStates.Visible;
                    if (data.NdsSum != null && data.NdsSum > 0)
                    {
                        // The amount and the currency symbol are joined by a thin space (U+2009).
                        ndsTexView.Text = "В т.ч. НДС " + MoneyHelpers.FormatMoneyWithCopecks(data.NdsSum) + "\u2009" + MoneyHelpers.GetRubCurrencySumbol();
                    }
                    else
                    {
                        ndsTexView.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    statusTextView.Visibility = ViewStates.Visible;
                    ndsTexView.Visibility = ViewStates.Gone;
                }
                // This check runs after the type rules, so an empty status is hidden even for
                // types that would otherwise show it.
                if (StringHelpers.IsNotFilled(statusTextView.Text))
                {
                    statusTextView.Visibility = ViewStates.Gone;
                }
                // Highlighting is applied only when there are terms to highlight; with an empty
                // list, the texts set above are left as they are.
                if (data.HighlightedText.Any())
                {
                    nameTextView.SetHighlighedText(data.HighlightedText);
                    sumTextView.SetHighlighedText(data.HighlightedText);
                    contractorNameTextView.SetHighlighedText(data.HighlightedText);
                    numberAndDateTextView.SetHighlighedText(data.HighlightedText);
                    descriptionTextView.SetHighlighedText(data.HighlightedText);
                }

                haveSentDocumentImageView.Visibility = data.HaveSent.ToVisible();
                haveConnectionImageView.Visibility = data.HaveConnectedMoney.ToVisible();
                diadocImageView.Visibility = data.ShowDiadocImage.ToVisible();
            }

            /// <summary>
            /// A document without a date gets an empty string, so the number line ends after its
            /// separator text. A date in currentYear is shown as day and month, and a date in any
            /// other year as day, month and year.
            /// </summary>
            private string GetFormattedDocumentDate(Kontur.Elba.Mobile.Core.DomainModel.Documents.Document document)
            {
                if (!document.Date.HasValue)
                {
                    return string.Empty;
                }

                return document.Date.Value.Year != this.currentYear
                    ? DateTimeHelpers.GetDDMMYYYY(document.Date.Value)
                    : DateTimeHelpers.FormatDayMonthGenitive(document.Date.Value);
            }

            public DocumentViewHolder(View view, int currentYear)
                : base(view)
            {
                this.currentYear = currentYear;
                checkBox = view.FindViewById<CheckBox>(Resource.Id.checkBox);
                sumTextView = view.FindViewById<MoneyTextView>(Resource.Id.sumTextView);
                statusTextView = view.FindViewById<TextView>(Resource.Id.statusTextView);
                descriptionTextView = view.FindViewById<TextView>(Resource.Id.descriptionTextView);
                contractorNameTextView = view.FindViewById<TextView>(Resource.Id.contractorNameTextView);
                nameTextView = view.FindViewById<TextView>(Resource.Id.nameTextView);
                numberAndDateTextView = view.FindViewById<TextView>(Resource.Id.numberAndDateTextView);
                ndsTexView = view.FindViewById<TextView>(Resource.Id.ndsTextView);
                haveSentDocumentImageView = view.FindViewById<View>(Resource.Id.haveSentDocumentImageView);
                haveConnectionImageView = view.FindViewById<View>(Resource.Id.haveConnectionImageView);
                diadocImageView = view.FindViewById<View>(Resource.Id.diadocImageView);
                // The name and contractor lines are cut to two lines, and the description to
                // three, each ending in an ellipsis.
                nameTextView.Ellipsize = TextUtils.TruncateAt.End;
                nameTextView.SetMaxLines(2);
                descriptionTextView.Ellipsize = TextUtils.TruncateAt.End;
                descriptionTextView.SetMaxLines(3);
                view.AddClickRippleAnimation(view.Context);
                view.SetBackgroundColor(Color.White);

                contractorNameTextView.Ellipsize = TextUtils.TruncateAt.End;
                contractorNameTextView.SetMaxLines(2);
            }
        }
    }
}
