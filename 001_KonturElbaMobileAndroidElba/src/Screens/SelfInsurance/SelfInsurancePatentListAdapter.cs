/*
 * Feeds a RecyclerView with the self-insurance patent list, where each entry's Mode makes it
 * either a patent row or an add-patent button. Mode also serves as the view type: GetItemViewType
 * returns it, OnCreateViewHolder inflates the matching layout and holder, and OnBindViewHolder
 * casts the recycled holder back and fills it. Both holder kinds report taps through one shared
 * callback that forwards to whatever OnClick holds when the tap happens.
 */
using System;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.Helpers;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    public class SelfInsurancePatentListAdapter : RecyclerView.Adapter
    {
        private readonly LayoutInflater layoutInflater;
        /// <summary>
        /// Handed to every holder at creation and reads OnClick only when called, so holders
        /// created before OnClick is assigned or replaced still reach the current handler.
        /// </summary>
        private readonly Action<SelfInsurancePatentsListViewModel.PatentView> OnClickInner;

        public SelfInsurancePatentListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
            OnClickInner = value => OnClick(value);
        }

        public Action<SelfInsurancePatentsListViewModel.PatentView> OnClick { private get; set; }

        private SelfInsurancePatentsListViewModel.PatentView[] items;

        public SelfInsurancePatentsListViewModel.PatentView[] Items
        {
            get => items; set
            {
                // Assigning a new array redraws the whole list; changing elements in place does
                // not notify the adapter.
                items = value;
                NotifyDataSetChanged();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Positions past the end of the array are skipped rather than read.
            if (position >= Items.Length) return;


            var item = Items[position];
            switch (item.Mode)
            {
                case SelfInsurancePatentsListViewModel.PatentViewMode.Value:
                    ((ViewHolderPatent)viewHolder).UpdateData(item, position);
                    break;
                case SelfInsurancePatentsListViewModel.PatentViewMode.AddButton:
                    ((ViewHolderAdd)viewHolder).UpdateData(Items.Length > 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position > Items.Length) return 0;
            // The enum value becomes the view type, so each Mode handled in OnBindViewHolder needs
            // a matching case in OnCreateViewHolder, or both switches throw
            // ArgumentOutOfRangeException.
            return (int)Items[position].Mode;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((SelfInsurancePatentsListViewModel.PatentViewMode)viewType)
            {
                case SelfInsurancePatentsListViewModel.PatentViewMode.Value:
                    return new ViewHolderPatent(layoutInflater.Inflate(Resource.Layout.self_insurance_patentlist_item, parent, false), OnClickInner);
                case SelfInsurancePatentsListViewModel.PatentViewMode.AddButton:
                    return new ViewHolderAdd(layoutInflater.Inflate(Resource.Layout.self_insurance_patentlist_addbutton, parent, false), OnClickInner);
                default:
                    throw new ArgumentOutOfRangeException();

            }
        }

        public override int ItemCount => Items.Length;


        private class ViewHolderAdd : RecyclerView.ViewHolder
        {
            private readonly SelfInsurancePatentsListViewModel.PatentView data;
            private readonly Button addButton;

            public ViewHolderAdd(View view, Action<SelfInsurancePatentsListViewModel.PatentView> onClick)
                : base(view)
            {
                // The payload is built once per holder, so this button reports an add-button entry
                // whichever list position the holder is bound to.
                data = SelfInsurancePatentsListViewModel.PatentView.CreateAddButton();
                addButton = view.FindViewById<Button>(Resource.Id.button_add);
                addButton.Click += (_, __) => onClick(data);
            }

            public void UpdateData(bool multipleItems)
            {
                // The caption reads "Add another patent" when other entries exist and "Add patent"
                // otherwise.
                addButton.Text = multipleItems ? "Добавить ещё один патент" : "Добавить патент";

            }
        }

        private class ViewHolderPatent : RecyclerView.ViewHolder
        {
            private readonly View itemView;
            private readonly QuasiEditLabeledArrowButton sumQuasiEditLabeledArrowButton;
            private readonly SpecialTextView patentNameTextView;
            private readonly SpecialTextView orgClosingTextView;
            /// <summary>
            /// Not readonly because the holder is recycled: UpdateData replaces it, and the click
            /// lambda reads it at tap time, so a tap reports the item currently shown.
            /// </summary>
            private SelfInsurancePatentsListViewModel.PatentView data;

            public ViewHolderPatent(View itemView, Action<SelfInsurancePatentsListViewModel.PatentView> onClick)
                : base(itemView)
            {
                this.itemView = itemView;
                sumQuasiEditLabeledArrowButton = itemView.FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.patent_text);
                patentNameTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.patent_title);
                patentNameTextView.SingleLine = true;

                orgClosingTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.self_insurance_org_closing);
                sumQuasiEditLabeledArrowButton.WhenClick += () => onClick(data);
                sumQuasiEditLabeledArrowButton.ShouldNotMoveHintOnWarning = true;
            }

            public void UpdateData(SelfInsurancePatentsListViewModel.PatentView data, int position)
            {
                this.data = data;
                itemView.Tag = position;
                patentNameTextView.Text = data.GetTitle();
                // The separate title line appears only when IsFillMissing. In that case the hint
                // becomes "Tax base" rather than the title, so the title is shown once either way.
                patentNameTextView.Visibility = data.IsFillMissing.ToVisible();

                orgClosingTextView.Text = data.OrgClosingWarningText;
                // The closing warning is hidden whenever its text is not filled.
                orgClosingTextView.Visibility = data.OrgClosingWarningText.IsFilled().ToVisible();

                sumQuasiEditLabeledArrowButton.Text = data.Text;
                sumQuasiEditLabeledArrowButton.Hint = data.IsFillMissing ? "Налоговая база" : data.GetTitle();
                sumQuasiEditLabeledArrowButton.WarningText = data.WarningText;
            }
        }
    }
}
