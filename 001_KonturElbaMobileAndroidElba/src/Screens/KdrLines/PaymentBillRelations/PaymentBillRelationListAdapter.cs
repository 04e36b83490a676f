/*
 * Shows an array of payment–bill relation rows in a RecyclerView, with one sticky header for the
 * related-money and sum totals and an optional footer button after the last row. Each row has a
 * relation switch and an amount field. When the user changes either one, the adapter calls the
 * host's delegates (ChangeRelationStatus or ChangeRelationAmount), then UpdateHeader, then
 * refreshes the row's styling through ViewHolderSetting. The host must assign Items and the
 * IsShowRemainder, CalculateRelationRemainder and CheckRelationForError functions before any row
 * is bound, because ViewHolderSetting calls them directly. The selectedItems cache, keyed by
 * adapter position, holds the last switch state the adapter recorded for each row.
 */
using System;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.PaymentBillRelations
{
    /// <summary>
    /// Implements IStickyHeaderAdapter; ItemHasHeader is true for every position, so all rows share
    /// one header.
    /// </summary>
    public class PaymentBillRelationListAdapter : RecyclerView.Adapter, IStickyHeaderAdapter
    {
        // ReSharper disable InconsistentNaming
        private const int VIEW_TYPE_CELL = 0;
        /// <summary>
        /// The footer type is used only for the position equal to Items.Length, one past the last
        /// item.
        /// </summary>
        private const int VIEW_TYPE_FOOTER = 1;
        // ReSharper restore InconsistentNaming

        public RelatedMoneyHeader HolderHeader;

        /// <summary>
        /// Called with the item and the new switch state, only after a toggle that differs from the
        /// state recorded in selectedItems.
        /// </summary>
        public Action<PaymentBillRelationViewData, bool> ChangeRelationStatus;

        /// <summary>
        /// Called with the item and the current field value, which can be null when the field has
        /// been cleared.
        /// </summary>
        public Action<PaymentBillRelationViewData, decimal?> ChangeRelationAmount;

        public Func<PaymentBillRelationViewData, bool> IsShowRemainder;

        public Func<PaymentBillRelationViewData, decimal> CalculateRelationRemainder;

        /// <summary>
        /// The returned text becomes the amount field's error; SetWarningTextIfNeed treats the
        /// empty string as no error.
        /// </summary>
        public Func<PaymentBillRelationViewData, string> CheckRelationForError;


        private readonly LayoutInflater layoutInflater;

        private readonly OnClickListener onClickListener;

        /// <summary>
        /// Maps an adapter position to the switch state last recorded for it, so the CheckedChange
        /// handler can skip changes it already knows about.
        /// </summary>
        private readonly SparseBooleanArray selectedItems = new SparseBooleanArray();

        private Action<PaymentBillRelationViewData> OnClick { get; set; }

        public decimal RelatedMoney { get; set; }

        public decimal Sum { get; set; }

        public PaymentBillRelationViewData[] Items { get; set; }
        /// <summary>
        /// Thin space placed between the remainder amount and the ruble sign.
        /// </summary>
        private static string UTFThinsp => "\u2009";
        private const decimal MAX_VALUE_FOR_BIG_FONTSIZE = 9_999_999;
        
        /// <summary>
        /// Invoked after each status or amount change so the host can recompute and redraw the
        /// header totals.
        /// </summary>
        public Action UpdateHeader { get; set; }

        public Action OnClickFooter { get; set; }

        /// <summary>
        /// Read only when the header holder is created, so a later change shows up only in a newly
        /// created header.
        /// </summary>
        public string TextLabelOfHeader { get; set; }

        public bool IsShowFooter { get; set; }

        public PaymentBillRelationListAdapter(
            LayoutInflater layoutInflater
        )
        {
            this.layoutInflater = layoutInflater;
            // Forwards the item at the given position to OnClick, but only when OnClick is set and
            // the position lies inside Items.
            onClickListener = new OnClickListener(position =>
            {
                if (OnClick != null && Items.Length > position)
                {
                    OnClick(Items[position]);
                }
            });
        }

        /// <summary>
        /// Any view type other than VIEW_TYPE_CELL gets a footer holder.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_TYPE_CELL)
            {
                var view = layoutInflater.Inflate(Resource.Layout.payment_bill_relation_item, parent, false);
                view.SetOnClickListener(onClickListener);
                return new RelatedDocsAndMoneyViewHolder(view);
            }

            var holder = new PaymentBillRelationFooter(layoutInflater.Inflate(Resource.Layout.list_footer_button, parent, false));
            // The footer button does nothing when OnClickFooter is null.
            holder.createMoney.SetOnClickListener(new OnClickListener(click => OnClickFooter?.Invoke()));
            return holder;
        }

        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            var view = layoutInflater.Inflate(Resource.Layout.payment_bill_relation_list_header, parent, false);
            HolderHeader = new RelatedMoneyHeader(view);
            HolderHeader.LabelHeaderRelatedMoney.Text = TextLabelOfHeader;
            return HolderHeader;
        }

        /// <summary>
        /// The position is ignored; the header always shows the adapter's current RelatedMoney and
        /// Sum.
        /// </summary>
        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            ((RelatedMoneyHeader) viewHolder).UpdateData(RelatedMoney, Sum);
        }

        public string GetHeaderId(int position)
        {
            return "";
        }

        public bool ItemHasHeader(int position)
        {
            return true;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // A position at or past Items.Length is the footer row, which has no item to bind.
            if (position >= Items.Length)
            {
                return;
            }

            var item = Items[viewHolder.AdapterPosition];
            var holder = (RelatedDocsAndMoneyViewHolder) viewHolder;

            // The selection cache mirrors the switch state so the CheckedChange handler can tell a
            // user toggle from the programmatic SetStatusRelationSwitch below; it takes the same
            // relation flag that the switch is set from.
            selectedItems.Put(viewHolder.AdapterPosition, item.HasRelationWithCurrentDoc);
            holder.SetStatusRelationSwitch(item.HasRelationWithCurrentDoc);
            holder.SetInputSum(item.ConnectedSumToCurrentDoc);

            // Runs after the switch is set because ChangeVisibilityInputSum reads the switch to
            // decide whether the amount field is shown.
            ViewHolderSetting(holder);

            // A missing connected sum is shown as a greyed zero rather than an empty field.
            if (item.ConnectedSumToCurrentDoc == null)
            {
                holder.InputZero();
            }

            // Replaces the listener set in OnCreateViewHolder, so tapping anywhere on the row
            // flips the switch, which in turn fires the CheckedChange action below.
            holder.ItemView.SetOnClickListener(new OnClickListener(_ =>
            {
                holder.SetStatusRelationSwitch(!holder.GetStatusRelationSwitch());
            }));

            // Trace: recorded false and the user turns the switch on. The states differ, so the
            // host is told (item, true), the field is filled from the item, true is recorded, and
            // the header and styling are refreshed.
            holder.SetActionRelationSwitch(() =>
            {
                if (selectedItems.Get(viewHolder.AdapterPosition) == holder.GetStatusRelationSwitch())
                {
                    return;
                }

                // Re-reads the item at the holder's current adapter position instead of relying on
                // the one captured at bind time.
                item = Items[viewHolder.AdapterPosition];
                ChangeRelationStatus?.Invoke(item, holder.GetStatusRelationSwitch());
                if (holder.GetStatusRelationSwitch())
                {
                    // Fills the field only when switching on; when switching off,
                    // ViewHolderSetting hides the field.
                    holder.SetInputSum(item.ConnectedSumToCurrentDoc);
                }

                selectedItems.Put(viewHolder.AdapterPosition, holder.GetStatusRelationSwitch());
                UpdateHeader?.Invoke();
                ViewHolderSetting(holder);

                // Comes after ViewHolderSetting because ChangePadding depends on the remainder
                // visibility and switch state set there.
                holder.ChangePadding();
                if (item.ConnectedSumToCurrentDoc == null)
                {
                    holder.InputZero();
                }
            });

            // Every SumChanged event sends the field value to the host, then refreshes the header
            // and the row's error and remainder display.
            holder.SetActionSumEditing(() =>
            {
                item = Items[viewHolder.AdapterPosition];
                ChangeRelationAmount?.Invoke(item, holder.GetInputSum());
                UpdateHeader?.Invoke();
                ViewHolderSetting(holder);
            });

            holder.UpdateData(item);
        }

        /// <summary>
        /// Order matters: the colors are reset first so the error check can apply red styling
        /// afterwards, and the remainder is updated last.
        /// </summary>
        private void ViewHolderSetting(RelatedDocsAndMoneyViewHolder holder)
        {
            var item = Items[holder.AdapterPosition];
            holder.ChangeVisibilityInputSum();
            holder.SetDefaultInputColor();
            holder.SetWarningTextIfNeed(CheckRelationForError.Invoke(item));
            holder.ChangeVisibilityRemainder(IsShowRemainder.Invoke(item));
            // For a remainder of 1500 this yields "1500", a thin space, then "₽", using the
            // decimal's default ToString.
            holder.SetRemainderText($"{CalculateRelationRemainder.Invoke(item)}{UTFThinsp}{"₽"}");
        }

        public override int GetItemViewType(int position)
        {
            return position == Items.Length
                ? VIEW_TYPE_FOOTER
                : VIEW_TYPE_CELL;
        }

        public override int ItemCount
        {
            get
            {
                // With three items and IsShowFooter true the count is 4, and position 3 becomes
                // the footer; with an empty array no footer is added.
                if (!IsShowFooter || Items.Length == 0)
                {
                    return Items.Length;
                }
                return Items.Length + 1;
            }
        }

        /// <summary>
        /// Header holder showing related money, a divider and the sum, with a label above them.
        /// </summary>
        public class RelatedMoneyHeader : RecyclerView.ViewHolder
        {
            private readonly MoneyTextViewBold sumHeaderTextView;

            private readonly TextView dividerHeaderTextView;

            public readonly TextView LabelHeaderRelatedMoney;

            private readonly MoneyTextViewBold relatedMoneyHeaderTextView;

            /// <summary>
            /// Kept from the last UpdateData call so SetWarningHeaderIfNeed can compare the two
            /// values later.
            /// </summary>
            private decimal relatedMoney;

            private decimal sum;

            public void UpdateData(decimal relatedMoney, decimal sum)
            {
                this.relatedMoney = relatedMoney;
                this.sum = sum;
                // For example, a related amount of 10,000,000 exceeds 9,999,999, so all three
                // header texts switch to the smaller dimension, read in pixels.
                if (relatedMoney > 9_999_999 || sum > 9_999_999)
                {
                    var smallFont = ActivityKeeper.Instance.Activity.Resources.GetDimension(Resource.Dimension.related_money_smaller_font);
                    relatedMoneyHeaderTextView.SetTextSize(ComplexUnitType.Px, smallFont);
                    sumHeaderTextView.SetTextSize(ComplexUnitType.Px, smallFont);
                    dividerHeaderTextView.SetTextSize(ComplexUnitType.Px, smallFont);
                }

                relatedMoneyHeaderTextView.Sum = relatedMoney;
                sumHeaderTextView.Sum = sum;
            }

            public RelatedMoneyHeader(View view) : base(view)
            {
                relatedMoneyHeaderTextView = view.FindViewById<MoneyTextViewBold>(Resource.Id.relatedMoney);
                sumHeaderTextView = view.FindViewById<MoneyTextViewBold>(Resource.Id.sum);
                dividerHeaderTextView = view.FindViewById<TextView>(Resource.Id.divider);
                LabelHeaderRelatedMoney = view.FindViewById<TextView>(Resource.Id.payment_bill_relation_list_header_label);
            }

            /// <summary>
            /// Related money above the sum turns it red; for example, 1200 against 1000 gives red,
            /// and 1000 against 1000 gives black.
            /// </summary>
            public void SetWarningHeaderIfNeed()
            {
                relatedMoneyHeaderTextView.SetTextColor(
                    relatedMoney > sum
                        ? AndroidColors.Red
                        : AndroidColors.Black
                );
            }
        }

        private class PaymentBillRelationFooter : RecyclerView.ViewHolder
        {
            public readonly Button createMoney;

            public PaymentBillRelationFooter(View view) : base(view)
            {
                createMoney = view.FindViewById<Button>(Resource.Id.list_footer_create_button);
            }
        }

        /// <summary>
        /// Row holder with document type, date, total amount, optional remainder block, relation
        /// switch and amount field.
        /// </summary>
        private class RelatedDocsAndMoneyViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView typeDocument;
            private readonly TextView date;
            private readonly MoneyTextView sum;
            private readonly View remainderBlock;
            private readonly TextView remainder;
            private readonly SwitchCompat relationshipSwitch;
            private readonly LabeledDecimalEditText sumForRelatingEditText;

            public RelatedDocsAndMoneyViewHolder(View view) : base(view)
            {
                typeDocument = view.FindViewById<TextView>(Resource.Id.paymentBillRelationTypeOfDocument);
                date = view.FindViewById<TextView>(Resource.Id.paymentBillRelationDate);
                sum = view.FindViewById<MoneyTextView>(Resource.Id.paymentBillRelationSum);
                remainder = view.FindViewById<TextView>(Resource.Id.paymentBillRelationRemainder);
                remainderBlock = view.FindViewById<View>(Resource.Id.paymentBillRelationRemainderBlock);
                relationshipSwitch = view.FindViewById<SwitchCompat>(Resource.Id.paymentBillRelationSwitcher);
                sumForRelatingEditText = view.FindViewById<LabeledDecimalEditText>(Resource.Id.paymentBillRelationDecimalEditText);

                // Shows a Done action on the soft keyboard for the amount field.
                sumForRelatingEditText.EditText.ImeOptions = ImeAction.Done;

                // A click on a zero value clears it so the user starts typing into an empty field
                // in normal text color.
                sumForRelatingEditText.SetOnClickListener(new OnClickListener(_ =>
                {
                    if (sumForRelatingEditText.Sum == 0)
                    {
                        sumForRelatingEditText.Sum = null;
                    }

                    sumForRelatingEditText.InputTextColor = AndroidColors.TextColor;
                }));

                // Gaining focus clears a zero placeholder; losing focus with an empty field puts
                // back the greyed zero through InputZero.
                sumForRelatingEditText.EditText.FocusChange += (_, focusEventArgs) =>
                {
                    if (focusEventArgs.HasFocus )
                    {
                        if (sumForRelatingEditText.Sum == 0)
                        {
                            sumForRelatingEditText.Sum = null;
                            sumForRelatingEditText.InputTextColor = AndroidColors.TextColor;
                        }
                    }

                    if (!focusEventArgs.HasFocus && sumForRelatingEditText.Sum == null)
                    {
                        InputZero();
                    }
                };
            }

            public void UpdateData(PaymentBillRelationViewData item)
            {
                typeDocument.Text = item.DocumentName;
                date.Text = item.DateOfDocument;
                sum.Sum = item.AllAmountMoney;
            }

            /// <summary>
            /// Padding values depend on the switch state and on whether the remainder block is
            /// visible; when the remainder is visible it pads the remainder text, otherwise the sum
            /// text.
            /// </summary>
            public void ChangePadding()
            {
                if (!relationshipSwitch.Checked)
                {
                    if (remainderBlock.Visibility == ViewStates.Visible)
                    {
                        remainder.SetPadding(0, 0, 0, 0);
                    }
                    else
                    {
                        sum.SetPadding(0, 0, 0, 22);
                    }
                }
                else
                {
                    if (remainderBlock.Visibility == ViewStates.Visible)
                    {
                        remainder.SetPadding(0, 0, 0, 4);
                    }
                    else
                    {
                        sum.SetPadding(0, 0, 0, 24);
                    }
                }
            }

            public void ChangeVisibilityRemainder(bool isVisible)
            {
                remainderBlock.Visibility = isVisible
                    ? ViewStates.Visible
                    : ViewStates.Gone;
            }

            public void SetRemainderText(string text)
            {
                remainder.Text = text;
            }

            public bool GetStatusRelationSwitch()
            {
                return relationshipSwitch.Checked;
            }

            public void SetStatusRelationSwitch(bool value)
            {
                relationshipSwitch.Checked = value;
            }

            /// <summary>
            /// The action runs on every checked change, including ones made from code, which is why
            /// the adapter's handler compares against selectedItems first.
            /// </summary>
            public void SetActionRelationSwitch(Action action)
            {
                relationshipSwitch.CheckedChange += (_, __) => { action?.Invoke(); };
            }

            public void SetActionSumEditing(Action action)
            {
                sumForRelatingEditText.SumChanged += () => { action?.Invoke(); };
            }

            public decimal? GetInputSum()
            {
                return sumForRelatingEditText.Sum;
            }

            public void SetInputSum(decimal? sum)
            {
                sumForRelatingEditText.Sum = sum;
            }

            /// <summary>
            /// The amount field is shown only while the relation switch is on.
            /// </summary>
            public void ChangeVisibilityInputSum()
            {
                sumForRelatingEditText.Visibility = GetStatusRelationSwitch()
                    ? ViewStates.Visible
                    : ViewStates.Gone;
            }

            /// <summary>
            /// A zero drawn in the disabled text color marks a row whose amount has not been
            /// entered.
            /// </summary>
            public void InputZero()
            {
                sumForRelatingEditText.Sum = 0;
                sumForRelatingEditText.InputTextColor = AndroidColors.TextDisableColor;
            }

            /// <summary>
            /// A non-empty message applies the red hint style and shows the error; the empty string
            /// falls back to the default styling.
            /// </summary>
            public void SetWarningTextIfNeed(string error)
            {
                if (error != "")
                {
                    sumForRelatingEditText.SetHintTextAppearance(Resource.Style.TextInputLayoutHintRed);
                    sumForRelatingEditText.ErrorEnabled = true;
                    sumForRelatingEditText.Error = error;
                }
                else
                {
                    SetDefaultInputColor();
                }
            }

            /// <summary>
            /// Clears the error and restores the default hint style and text color;
            /// ViewHolderSetting calls this before each error check.
            /// </summary>
            public void SetDefaultInputColor()
            {
                sumForRelatingEditText.ErrorEnabled = false;
                sumForRelatingEditText.SetHintTextAppearance(Resource.Style.TextInputLayoutHintPurple);
                sumForRelatingEditText.InputTextColor = AndroidColors.TextColor;
            }
        }
    }
}
