/*
 * Renders employees as RecyclerView rows and uses each item's Name to choose the row type. An item
 * whose Name is filled becomes a SzvmListItemViewHolder showing the name and policy number. Any
 * other item becomes the footer, whose send button and link text call the actions passed to the
 * constructor. Setting Items replaces the array and calls NotifyDataSetChanged, so the
 * RecyclerView rebinds its rows. ItemCount is the array length, so a footer appears only if the
 * array holds such an entry.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Button = Android.Widget.Button;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SzvmDSS
{

    public class SzvmListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Values are cast to and from the int view type that RecyclerView passes between
        /// GetItemViewType and OnCreateViewHolder.
        /// </summary>
        private enum PageTypes
        {
            Normal,
            Footer
        }
        private readonly LayoutInflater layoutInflater;
        private readonly Action onSendClick;
        private readonly Action onWebClick;

        public override int ItemCount
        {
            get
            {
                return Items.Length;
            }
        }

        private SzvmListViewModel.InitData.Employee[] items { get; set; }

        public SzvmListViewModel.InitData.Employee[] Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }

        public SzvmListAdapter(LayoutInflater layoutInflater, Action onSendClick, Action onWebClick)
        {
            this.layoutInflater = layoutInflater;
            this.onSendClick = onSendClick;
            this.onWebClick = onWebClick;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Skips a position beyond the array, leaving that holder's contents unchanged.
            if (position >= Items.Length)
            {
                return;
            }

            var element = Items[position];

            // Footer rows need no per-item data, because their actions were wired once in the
            // holder's constructor.
            switch ((PageTypes)GetItemViewType(position))
            {
                case PageTypes.Normal:
                {
                    ((SzvmListItemViewHolder)holder).UpdateData(element);
                    break;
                }
                case PageTypes.Footer:
                {
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position > Items.Length)
            {
                return (int)PageTypes.Normal;
            }

            // Example: for items [A, B, an entry whose Name IsFilled rejects], positions 0 and 1
            // give Normal and position 2 gives Footer.
            if (Items[position].Name.IsFilled())
            {
                return (int)PageTypes.Normal;
            }

            return (int)PageTypes.Footer;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((PageTypes)viewType)
            {
                case PageTypes.Normal:
                {
                    return new SzvmListItemViewHolder(layoutInflater.Inflate(Resource.Layout.item_szvm_list, parent, false));
                }

                case PageTypes.Footer:
                {
                    // The footer holder receives the adapter's actions, which in SzvmListActivity
                    // defer to the fields that Bind sets.
                    return new SzvmListItemFooterViewHolder(layoutInflater.Inflate(Resource.Layout.item_szvm_list_footer, parent, false), onSendClick, onWebClick);
                }

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public class SzvmListItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly SpecialTextView nameTextView;
            private readonly SpecialTextView policyNumberTextView;

            public SzvmListItemViewHolder(View itemView) : base(itemView)
            {
                nameTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.itemSzvmList_tvSurname);
                policyNumberTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.itemSzvmList_tvPolicyNumber);
            }

            public void UpdateData(SzvmListViewModel.InitData.Employee item)
            {
                nameTextView.Text = item.Name;
                // The policy number is computed by the item's GetPolicyNumber method, not read
                // from a property.
                policyNumberTextView.Text = item.GetPolicyNumber();
            }
        }

        public class SzvmListItemFooterViewHolder : RecyclerView.ViewHolder
        {
            public SzvmListItemFooterViewHolder(View itemView, Action onSendClick, Action onWebClick) : base(itemView)
            {
                var changeInWebTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.itemSzvmListFooter_tvChangeInWeb);

                itemView.FindViewById<Button>(Resource.Id.itemSzvmListFooter_btnSend).Click += delegate
                {
                    onSendClick();
                };
                // The text is set as HTML. Clicks anywhere on the text view, including its link,
                // reach onWebClick through the Click handler below.
                changeInWebTextView.Html = "Изменить список сотрудников пока можно только в <a href=#>браузере</a>";
                changeInWebTextView.Click += delegate
                {
                    onWebClick();
                };
            }
        }
    }
}
