/*
 * Feeds the planned-payments RecyclerView from a ListSource, choosing one of three row kinds from
 * each item's Mode: a date row, a pay-all button row, or a payment row with a checkbox.
 * GetItemLayoutId maps each view type to a layout and GetViewHolder maps it to a holder.
 * OnBindViewHolder fills in the data, and for payment rows makes a tap either open the item or
 * toggle its selection, depending on IsActiveMultiselectMode. Selection is stored on the items
 * themselves and reported through the OnClickSelectItem receiver, which a long press also uses to
 * start multiselect. The sticky-header members group rows by each item's ActualPayment flag.
 */
using System;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Logging;

using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.Core.UI;

using static Kontur.Elba.Mobile.Core.Business.PlannedPayments.PlannedPaymentViewData;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    public class PlannedPaymentsAdapter : ListSourceBaseListAdapter<PlannedPaymentViewData>, IStickyHeaderAdapter
    {
        /// <summary>
        /// It is read at bind time, so a change only takes effect after MultiselectModeIsActive
        /// rebinds the rows.
        /// </summary>
        public bool IsActiveMultiselectMode { get; private set; }
        /// <summary>
        /// Each PaymentButtonViewHolder captures the delegate held when it is created. Delegates
        /// are immutable, so handlers added with += later do not reach holders that already exist.
        /// </summary>
        public Action PayAll { get; set; } = () => { };
        /// <summary>
        /// It must be set through SetActionModeReceiver before any long press or checkbox toggle,
        /// because the listeners call it without a null check.
        /// </summary>
        private OnClickSelectItem receiver;

        public PlannedPaymentsAdapter(Activity activity, ListSource<PlannedPaymentViewData> listSource, ILog log) : base(activity, listSource, log){}

        protected override bool AddRippleOnEveryCell => false;

        /// <summary>
        /// Rows are looked up by AdapterPosition. Listeners are reassigned on every bind because
        /// the view holders are recycled between items.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = Items[viewHolder.AdapterPosition];
            switch (item.Mode)
            {
                case ViewMode.Date:
                    var viewHolderDate = (DateViewHolder) viewHolder;
                    viewHolderDate.UpdateData(item);
                    break;
                case ViewMode.PaymentButton:
                    ((PaymentButtonViewHolder) viewHolder).UpdateData(item, IsActiveMultiselectMode);
                    break;
                case ViewMode.PlannedPayment:
                    var viewHolderPayment = (PlannedPaymentsViewHolder) viewHolder;
                    var CheckBox = viewHolderPayment.CheckBox;
                    var ItemView = viewHolderPayment.ItemView;
                    if (CheckBox != null && ItemView != null)
                    {
                        // Outside multiselect a tap uses the base click listener. Inside, a tap
                        // flips the checkbox, which fires the checked-change listener set below.
                        ItemView.SetOnClickListener(!IsActiveMultiselectMode ? onClickListener
                            : new OnClickListener(_ => CheckBox.Checked = !CheckBox.Checked));
                        // A long press starts multiselect, which the receiver ignores if already
                        // active, and toggles this row's checkbox.
                        ItemView.SetOnLongClickListener(new OnLongClickListener(_ =>
                        {
                            receiver.StartMultiselectMode();
                            CheckBox.Checked = !CheckBox.Checked;
                        }));
                        // View.Foreground exists only from API 23, so the foreground is cleared in
                        // multiselect only on those versions.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.M && IsActiveMultiselectMode) 
                            ItemView.Foreground = null;

                        CheckBox.Visibility = IsActiveMultiselectMode ? ViewStates.Visible : ViewStates.Gone;
                        // The earlier handler is removed and the checked state is set before the
                        // handler below replaces it, so restoring it does not raise a change and
                        // a toggle runs one handler.
                        CheckBox.SetOnCheckedChangeListener(null);
                        CheckBox.Checked = Items[viewHolder.AdapterPosition].IsSelected;
                        CheckBox.SetOnCheckedChangeListener(new CheckedChangeListener(_ =>
                        {
                            // The item is found again when the toggle happens rather than at bind
                            // time, so the selection lands on the row currently shown in this
                            // holder.
                            Items[viewHolder.AdapterPosition].IsSelected = CheckBox.Checked;
                            receiver.OnClickSelectItem();
                        }));
                    }

                    viewHolderPayment.UpdateData(item);
                    break;
                // Any other Mode value throws, and the same happens in GetViewHolder and
                // GetItemLayoutId.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            base.OnBindViewHolder(viewHolder, position);
        }

        protected override BaseViewHolder<PlannedPaymentViewData> GetViewHolder(View view, int viewType)
        {
            switch ((ViewMode)viewType)
            {
                case ViewMode.PlannedPayment: return new PlannedPaymentsViewHolder(view);
                case ViewMode.Date: return new DateViewHolder(view);
                case ViewMode.PaymentButton: return new PaymentButtonViewHolder(view, PayAll);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        protected override int GetItemLayoutId(int viewType)
        {
            switch ((ViewMode)viewType)
            {
                case ViewMode.PlannedPayment: return Resource.Layout.screen_planned_payment_normal_cell;
                case ViewMode.Date: return Resource.Layout.screen_payment_date_cell;
                case ViewMode.PaymentButton: return Resource.Layout.screen_planned_payment_pay_all_cell;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The view type is the Mode enum's integer, which GetViewHolder and GetItemLayoutId cast
        /// back to pick the holder and layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (int)Items[position].Mode;
        }

        /// <summary>
        /// Every row is marked changed so all rows rebind with the new listeners and checkbox
        /// visibility. The change is posted to the UI thread.
        /// </summary>
        public void MultiselectModeIsActive(bool isActive)
        {
            IsActiveMultiselectMode = isActive;
            activity.RunOnUiThread(() => NotifyItemRangeChanged(0, ItemCount));
        }

        public void SetActionModeReceiver(OnClickSelectItem receiver) => this.receiver = receiver;


        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            var view = activity.LayoutInflater.Inflate(Resource.Layout.screen_planned_payment_header, parent, false);
            return new PlannedPaymentsHeaderViewHolder(view);
        }

        /// <summary>
        /// Positions past the end of the list are ignored.
        /// </summary>
        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Count) return;
            var item = Items[position];
            var viewHolderheader = (PlannedPaymentsHeaderViewHolder)viewHolder;
            viewHolderheader.UpdateData(item);
        }

        /// <summary>
        /// The header id is the bool's text, "True" or "False", so all rows with the same
        /// ActualPayment share one header. An empty list gives "EMPTY" and an out-of-range position
        /// gives "".
        /// </summary>
        public string GetHeaderId(int position)
        {
            try
            {
                return Items.Count != 0 ? Items[position].ActualPayment.ToString() : "EMPTY";
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }

        /// <summary>
        /// This returns false for positions past the end or if reading the item throws.
        /// </summary>
        public bool ItemHasHeader(int position)
        {
            try
            {
                return position < Items.Count && Items[position].ShowHeader;
            }
            catch (Exception) { return false; }
        }

        private class DateViewHolder : BaseViewHolder<PlannedPaymentViewData>
        {
            readonly SpecialTextView DateTextView;

            public DateViewHolder(View itemView) : base(itemView)
            {
                DateTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.screen_payment_cell_date);
            }

            public override void UpdateData(PlannedPaymentViewData item)
            {
                DateTextView.Text = item.Date;
            }
        }

        /// <summary>
        /// The pay-all click handler is attached once in the constructor and calls the delegate
        /// captured at creation.
        /// </summary>
        private class PaymentButtonViewHolder : BaseViewHolder<PlannedPaymentViewData>
        {
            readonly Button payButton;
            public readonly CheckBox CheckBox;
            
            public PaymentButtonViewHolder(View view, Action payAll) : base(view)
            {
                payButton = view.FindViewById<Button>(Resource.Id.screen_garants_add_new);

                payButton.Click += (sender, args) => 
                    payAll();
            }

            /// <summary>
            /// The pay-all button is disabled while multiselect is active.
            /// </summary>
            public void UpdateData(PlannedPaymentViewData item, bool isActiveMultiselectMode)
            {
                UpdateData(item);
                payButton.Enabled = !isActiveMultiselectMode;
            }
            public override void UpdateData(PlannedPaymentViewData item)
            {
                payButton.SetDifferentSingleLines(item.PayButtonText, item.PayButtonTextShort);
            }
        }

        private class PlannedPaymentsViewHolder : BaseViewHolder<PlannedPaymentViewData>
        {
            readonly MoneyTextView money;
            readonly SpecialTextView contractor;
            readonly SpecialTextView description;
            public readonly CheckBox CheckBox;
            readonly SpecialTextView titleTextView;

            /// <summary>
            /// The contractor and description text are capped at two lines each.
            /// </summary>
            public PlannedPaymentsViewHolder(View view) : base(view)
            {
                CheckBox = view.FindViewById<CheckBox>(Resource.Id.screen_my_document_cell_checkbox);
                money = view.FindViewById<MoneyTextView>(Resource.Id.screen_planned_payment_cell_money);
                titleTextView = view.FindViewById<SpecialTextView>(Resource.Id.screen_planned_payment_cell_title);
                contractor = view.FindViewById<SpecialTextView>(Resource.Id.screen_planned_payment_cell_contractor);
                description = view.FindViewById<SpecialTextView>(Resource.Id.screen_planned_payment_cell_description);
                contractor.SetMaxLines(2);
                description.SetMaxLines(2);
            }

            public override void UpdateData(PlannedPaymentViewData item)
            {
                money.Sum = item.Sum;
                contractor.Text = item.ContractorName;
                description.Text = item.Description;
                titleTextView.Text = item.OperationType;
            }
        }

        private class PlannedPaymentsHeaderViewHolder : RecyclerView.ViewHolder
        {
            TextView MonthNameTextView { get; }
            public void UpdateData(PlannedPaymentViewData item)
            {
                // The caption is one of two fixed strings, chosen by ActualPayment.
                MonthNameTextView.Text = item.ActualPayment ? "Пора оплачивать" : "Оплатить позже";
            }

            public PlannedPaymentsHeaderViewHolder(View view) : base(view)
            {
                MonthNameTextView = view.FindViewById<TextView>(Resource.Id.screen_summary_month_header_cell_name);
            }
        }

        /// <summary>
        /// PlannedPaymentListActivity implements this. The payment rows' checkbox and long-press
        /// listeners call it.
        /// </summary>
        public interface OnClickSelectItem
        {
            void OnClickSelectItem();
            void StartMultiselectMode();
        }
    }
}
