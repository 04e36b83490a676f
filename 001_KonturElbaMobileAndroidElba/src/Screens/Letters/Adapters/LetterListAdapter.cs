/*
 * Draws each letter row of a list fed by a ListSource. LetterViewHolder looks up its four text
 * views once when it is built. UpdateData then refills them for whichever letter the row shows, so
 * each call must set every property a previous letter may have changed.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters.Adapters
{
    public class LetterListAdapter : ListSourceBaseListAdapter<LetterViewData>
    {
        public LetterListAdapter(Activity context, ListSource<LetterViewData> listSource, ILog log) :
            base(context, listSource, log)
        {
        }

        protected override BaseViewHolder<LetterViewData> GetViewHolder(View view, int viewType) => new LetterViewHolder(view);

        protected override int GetItemLayoutId(int viewType) => Resource.Layout.letter_list_item_layout;

        /// <summary>
        /// Keeps the row's Context so that colour resources can be resolved on each update.
        /// </summary>
        private class LetterViewHolder : BaseViewHolder<LetterViewData>
        {
            private readonly Context context;
            private readonly SpecialTextView letterSubjectTextView;
            private readonly SpecialTextView letterDateTextView;
            private readonly SpecialTextView letterFundNameTextView;
            private readonly SpecialTextView letterStatusTextView;

            public LetterViewHolder(View view) : base(view)
            {
                context = view.Context;
                letterSubjectTextView = view.FindViewById<SpecialTextView>(Resource.Id.letterSubjectTextView);
                letterDateTextView = view.FindViewById<SpecialTextView>(Resource.Id.letterDateTextView);
                letterFundNameTextView = view.FindViewById<SpecialTextView>(Resource.Id.letterFundNameTextView);
                letterStatusTextView = view.FindViewById<SpecialTextView>(Resource.Id.letterStatusTextView);
            }

            public override void UpdateData(LetterViewData data)
            {
                letterSubjectTextView.Text = data.Subject;
                letterSubjectTextView.SetMaxLines(3);
                letterSubjectTextView.Ellipsize = TextUtils.TruncateAt.End;
                // Unread letters show their subject in bold; UpdateData resets it on every bind,
                // because rows are reused.
                letterSubjectTextView.FontBold = !data.Read;

                letterDateTextView.Text = data.DateString;

                letterFundNameTextView.Text = data.FundName;
                letterFundNameTextView.SetMaxLines(1);
                letterFundNameTextView.Ellipsize = TextUtils.TruncateAt.End;
                // The fund name and status lines are hidden when their text is empty, so rows
                // without them take no space for them.
                letterFundNameTextView.IsVisible = StringHelpers.IsFilled(data.FundName);

                letterStatusTextView.IsVisible = StringHelpers.IsFilled(data.Status);
                letterStatusTextView.Text = data.Status;
                // Status text is brick red for error letters and link blue otherwise, resolved as
                // colour state lists from the row's context.
                letterStatusTextView.SetTextColor(
                    data.IsError
                        ? ContextCompat.GetColorStateList(context, Resource.Color.brickRed)
                        : ContextCompat.GetColorStateList(context, Resource.Color.blueLink));
            }
        }
    }
}
