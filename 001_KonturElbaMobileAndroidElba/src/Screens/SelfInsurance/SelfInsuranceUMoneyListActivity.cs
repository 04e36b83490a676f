/*
 * Shows a list of payments in a RecyclerView with two kinds of row: payment rows, which show a
 * titled sum and a paid marker, and plain text rows. The activity binds the model's Items array to
 * the adapter, whose setter redraws the whole list, and ties the complete and close buttons and
 * the warning label to model values. A tap on a payment row's sum button passes through the
 * holder, then OnClickInner, then OnClick, which the binder sets to call Model.GoToDetail. The
 * views and the adapter that Bind uses are set up in OnActivityCreate.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Object = Java.Lang.Object;
using Button = Android.Widget.Button;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SelfInsuranceUMoneyListActivity : BaseElbaActivity<SelfInsuranceUMoneyListViewModel>
    {
        private RecyclerView recyclerView;
        private SelfInsuranceUMoneyListAdapter adapter;
        private Button completeButton;
        private Button closeButton;
        private View bottomWarningForCompletedTextView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.SelfInsuranceUMoneyListLayout;
        }

        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.SelfInsuranceUMoneyList);
            completeButton = FindViewById<Button>(Resource.Id.SelfInsuranceUMoneyCompleteButton);
            closeButton = FindViewById<Button>(Resource.Id.SelfInsuranceUMoneyCloseButton);
            bottomWarningForCompletedTextView = FindViewById(Resource.Id.SpecialWarningLabel);
            // The adapter is created here so that Bind can attach it and assign its Items.
            adapter = new SelfInsuranceUMoneyListAdapter(LayoutInflater);
        }

        public override void Bind(ModelBinder binder)
        {
            // The layout manager is set before the adapter, so the list has a layout by the time
            // rows are created.
            var baseLinearLayoutManager = new BaseLinearLayoutManager(this);
            recyclerView.SetLayoutManager(baseLinearLayoutManager);
            recyclerView.SetAdapter(adapter);

            // Each new array goes through the Items setter, which redraws every row.
            binder.Bind(() => adapter.Items, () => Model.Items);
            binder.Bind(() => completeButton.Enabled, () => Model.CompleteEnabled);
            binder.Bind(() => completeButton.Text, () => Model.CompleteButtonTitle);
            binder.Bind(() => closeButton.Visibility, () => Model.ShowCloseButton.ToVisible());
            binder.Bind(() => bottomWarningForCompletedTextView.Visibility, () => Model.ShowBottomWarningForCompletedTask.ToVisible());

            // The binder hands over an action that calls GoToDetail, and the adapter stores it as
            // OnClick. Rows reach it through OnClickInner.
            binder.BindAction<SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem>(action => adapter.OnClick = action, data => Model.GoToDetail(data));
            binder.BindAction(completeButton.OnClick(), () => Model.Complete());
            binder.BindAction(closeButton.OnClick(), () => Model.Cancel());
        }
    }

    public class SelfInsuranceUMoneyListAdapter : RecyclerView.Adapter
    {
        private readonly LayoutInflater layoutInflater;

        /// <summary>
        /// A single delegate given to every payment holder when it is created. It reads OnClick at
        /// call time, so a handler assigned after the holders exist is still the one invoked.
        /// </summary>
        private readonly Action<SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem> OnClickInner;

        /// <summary>
        /// Outside code can only set this. It is read only through OnClickInner.
        /// </summary>
        public Action<SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem> OnClick { private get; set; }

        private SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem[] items;

        public SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem[] Items
        {
            get => items;
            // Only assigning a new array notifies the list; changing elements of the current array
            // in place does not redraw anything.
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }

        public SelfInsuranceUMoneyListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;

            OnClickInner = value => OnClick(value);
        }

        public override int ItemCount => Items.Length;

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Positions past the end of the array bind nothing.
            if (position >= Items.Length)
                return;

            var item = Items[position];
            switch (item.Type)
            {
                case SelfInsuranceUMoneyListViewModel.ItemViewType.UMoneyItem:
                    ((ViewHolderItem) viewHolder).UpdateData(item, position);
                    break;
                // Text rows carry no data to bind; their layout content is fixed.
                case SelfInsuranceUMoneyListViewModel.ItemViewType.Text:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position > Items.Length)
                return 0;

            // The item's Type enum value is used as the RecyclerView view type, and
            // OnCreateViewHolder casts it back. The two switches must therefore cover the same
            // members, and any other value throws.
            return (int) Items[position].Type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var patentViewMode = (SelfInsuranceUMoneyListViewModel.ItemViewType) viewType;

            switch (patentViewMode)
            {
                case SelfInsuranceUMoneyListViewModel.ItemViewType.UMoneyItem:
                    // Every payment cell gets the same OnClickInner delegate.
                    return new ViewHolderItem(layoutInflater.Inflate(Resource.Layout.SelfInsuranceUMoneyCellLayout, parent, false), OnClickInner);
                case SelfInsuranceUMoneyListViewModel.ItemViewType.Text:
                    // Text rows are inflated from the patents text-cell layout and are not bound
                    // afterwards.
                    return new ViewHolderText(layoutInflater.Inflate(Resource.Layout.TextCellForPatentsLayout, parent, false));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private class ViewHolderText : RecyclerView.ViewHolder
        {
            public ViewHolderText(View itemView)
                : base(itemView)
            {
            }
        }

        private class ViewHolderItem : RecyclerView.ViewHolder
        {
            private readonly View itemView;
            private readonly QuasiEditLabeledArrowButton sumQuasiEditLabeledArrowButton;
            private readonly SpecialTextView paidTextView;
            /// <summary>
            /// The item last bound to this holder. The click handler reads it at click time, so a
            /// recycled holder reports the item it currently shows.
            /// </summary>
            private SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem data;

            public ViewHolderItem(View view, Action<SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem> onClick) : base(view)
            {
                itemView = view;

                sumQuasiEditLabeledArrowButton = itemView.FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.YandexSumQuasiEditLabeledArrowButton);
                paidTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.PaidTextView);
                // The handler is attached once, when the holder is built. Rebinding only swaps
                // data, so handlers do not pile up as rows are recycled.
                sumQuasiEditLabeledArrowButton.WhenClick += () => onClick(data);
            }

            public void UpdateData(SelfInsuranceUMoneyListViewModel.UMoneyPaymentsListItem data, int position)
            {
                this.data = data;
                // The row's position is stored in the view Tag.
                itemView.Tag = position;
                sumQuasiEditLabeledArrowButton.Hint = data.Title;
                sumQuasiEditLabeledArrowButton.Text = data.Sum;
                // The paid marker is shown only when the item's Paid flag is true.
                paidTextView.Visibility = data.Paid.ToVisible();
            }
        }
    }
}
