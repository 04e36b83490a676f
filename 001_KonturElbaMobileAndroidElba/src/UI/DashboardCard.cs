/*
 * Card view inflated from layout with a title button and arrow, an optional second title, a
 * QuasiList of items and a progress indicator. Item and title clicks are passed on through the
 * OnItemClick and OnTitleClick actions. These are read at click time, so they may be assigned
 * after construction or left null. Loading switches between the progress indicator and the list,
 * and Items forwards to the list.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class DashboardCard : FrameLayout
    {
        public DashboardCard(Context context) : base(context) => Init(context);

        public DashboardCard(Context context, IAttributeSet attrs) : base(context, attrs) => Init(context);

        public DashboardCard(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => Init(context);

        public DashboardCard(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => Init(context);

        private TextButtonWithImageAndArrow textButtonWithImageAndArrow;

        public QuasiList QuasiList { get; private set; }

        private Android.Views.View progressBar;
        private TextView secondTitleTextView;

        private void Init(Context context)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.control_dashboardCard, this);

            this.textButtonWithImageAndArrow = this.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.control_dashboardCard_textButtonWithImageAnArrow);
            this.QuasiList = this.FindViewById<QuasiList>(Resource.Id.control_dashboardCard_quasiList);
            // The lambdas read the handler properties when a click happens, so a null handler
            // makes the click do nothing.
            this.QuasiList.OnItemClick += data => this.OnItemClick?.Invoke(data);
            this.textButtonWithImageAndArrow.Click += (_, __) => this.OnTitleClick?.Invoke();
            this.progressBar = this.FindViewById(Resource.Id.control_dashboardCard_progressBar);

            // The progress indicator and second title start hidden until Loading or SetSecondTitle
            // shows them.
            this.progressBar.Visibility = ViewStates.Gone;

            this.secondTitleTextView = this.FindViewById<TextView>(Resource.Id.control_dashboardCard_secondTitleTextView);
            this.secondTitleTextView.Visibility = ViewStates.Gone;
        }

        public void SetTitle(string text) => this.textButtonWithImageAndArrow.Text = text;

        public void SetSecondTitle(string text)
        {
            this.secondTitleTextView.Text = text;
            // The second title is visible only when IsFilled accepts the text; for example, an
            // empty string hides it.
            this.secondTitleTextView.Visibility = text.IsFilled().ToVisible();
        }

        public void SetAdapter(QuasiListAdapter quasiListAdapter) => this.QuasiList.Adapter = quasiListAdapter;

        public bool Loading
        {
            // The loading state is read back from the progress indicator's visibility.
            get => this.progressBar.Visibility == ViewStates.Visible;
            set
            {
                this.progressBar.Visibility = value.ToVisible();
                // The list is shown exactly when the progress indicator is hidden.
                this.QuasiList.Visibility = (!value).ToVisible();
            }
        }

        public Action<object> OnItemClick { get; set; }

        public Action OnTitleClick { get; set; }

        public object[] Items
        {
            get => this.QuasiList.Items;
            // A null value becomes an empty array, and other values are copied into a new array.
            set => this.QuasiList.Items = value.EmptyIfNull().ToArray();
        }

        public void SetClickableTitle(bool clickable)
        {
            this.textButtonWithImageAndArrow.Clickable = clickable;
            // Clickability and the arrow are switched together, so only a clickable title shows an
            // arrow.
            this.textButtonWithImageAndArrow.ShowArrow = clickable;
        }
    }
}
