/*
 * Shows one letter: subject, date, fund, status, body text, a reply link, a block for the letter
 * it replied to and a grid of attachments. OnActivityCreate looks up every view and attaches a
 * LetterAttachmentsGridAdapter built with the injected UI thread. Bind then ties those views to
 * LetterDetailViewModel values and actions through the binder. Bind dereferences the fields that
 * OnActivityCreate fills, so it relies on that method having run first.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Letters.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LetterDetailActivity : BaseElbaActivity<LetterDetailViewModel>
    {
        /// <summary>
        /// Injected by the container and passed on to the attachments adapter, which redraws cells
        /// through it when an attachment's status changes.
        /// </summary>
        [SimpleContainer.Infection.Inject]
        private readonly IUiThread uiThread;

        private ErrorView errorView;

        private LinearLayout letterContentView;
        private GridView letterAttachmentsGridView;

        private View letterRepliedToBlock;
        private SpecialTextView letterRepliedToSubjectTextView;
        private SpecialTextView letterRepliedToDateTextView;
        private SpecialTextView letterSubjectTextView;
        private SpecialTextView letterDateTextView;
        private SpecialTextView letterFundNameTextView;
        private SpecialTextView letterStatusTextView;
        private SpecialTextView letterTextTextView;
        private SpecialTextView letterReplyTextView;
        private View letterReplyDivider;
        private LetterAttachmentsGridAdapter letterAttachmentsGridAdapter;

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => letterSubjectTextView.Text, () => Model.Subject);
            binder.Bind(() => letterDateTextView.Text, () => Model.DateString);
            binder.Bind(() => letterFundNameTextView.Text, () => Model.FundName);
            binder.Bind(() => letterFundNameTextView.Visibility, () => Model.FundName.IsFilled().ToVisible());
            binder.Bind(() => letterStatusTextView.Text, () => Model.Status);
            binder.Bind(() => letterStatusTextView.Visibility, () => Model.Status.IsFilled().ToVisible());
            binder.Bind(() => letterContentView.Visibility, () => Model.LetterContentVisible.ToVisible());
            binder.Bind(() => letterAttachmentsGridView.Visibility, () => Model.LetterAttachmentsVisible.ToVisible());
            // The model's attachment list becomes the adapter's items; taps on a cell are routed
            // to Model.AttachmentClick with that attachment.
            binder.Bind(() => letterAttachmentsGridAdapter.Items, () => Model.Attachments);
            binder.BindAction<LetterAttachmentViewData>(action => letterAttachmentsGridAdapter.OnClick = action, data => Model.AttachmentClick(data));
            binder.Bind(() => letterTextTextView.Text, () => Model.Text);
            binder.Bind(() => letterTextTextView.Visibility, () => Model.Text.IsFilled().ToVisible());
            // The reply text is set as HTML, and the reply link and its divider appear only for
            // incoming letters.
            binder.Bind(() => letterReplyTextView.Html, () => Model.ReplyText);
            binder.Bind(() => letterReplyTextView.Visibility, () => Model.IsIncoming.ToVisible());
            binder.Bind(() => letterReplyDivider.Visibility, () => Model.IsIncoming.ToVisible());
            binder.BindAction(letterReplyTextView.OnClick(), Model.GoToReplyInBrowser);
            binder.Bind(() => letterRepliedToSubjectTextView.Text, () => Model.RepliedToLetterSubject);
            binder.Bind(() => letterRepliedToDateTextView.Text, () => Model.RepliedToLetterDateString);
            // The replied-to block is shown only when the replied-to subject is filled; tapping it
            // calls Model.GoToRepliedToLetter.
            binder.Bind(() => letterRepliedToBlock.Visibility, () => Model.RepliedToLetterSubject.IsFilled().ToVisible());
            binder.BindAction(letterRepliedToBlock.OnClick(), Model.GoToRepliedToLetter);

            // Set directly rather than bound, and only when filled; an empty ErrorText leaves
            // errorView as it was.
            if (Model.ErrorText.IsFilled())
            {
                errorView.Errors = new[] { Model.ErrorText };
            }
        }

        protected override int GetLayoutId() => Resource.Layout.letter_detail_activity_layout;

        protected override void OnActivityCreate()
        {
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            letterContentView = FindViewById<LinearLayout>(Resource.Id.letterContentView);
            letterAttachmentsGridView = FindViewById<GridView>(Resource.Id.letterAttachmentsGridView);
            letterRepliedToBlock = FindViewById(Resource.Id.letterRepliedToBlock);
            letterRepliedToSubjectTextView = FindViewById<SpecialTextView>(Resource.Id.letterRepliedToSubjectTextView);
            // Keeps the replied-to subject on a single line.
            letterRepliedToSubjectTextView.SingleLine = true;
            letterRepliedToDateTextView = FindViewById<SpecialTextView>(Resource.Id.letterRepliedToDateTextView);
            letterSubjectTextView = FindViewById<SpecialTextView>(Resource.Id.letterSubjectTextView);
            letterDateTextView = FindViewById<SpecialTextView>(Resource.Id.letterDateTextView);
            letterFundNameTextView = FindViewById<SpecialTextView>(Resource.Id.letterFundNameTextView);
            letterStatusTextView = FindViewById<SpecialTextView>(Resource.Id.letterStatusTextView);
            letterTextTextView = FindViewById<SpecialTextView>(Resource.Id.letterTextTextView);
            letterReplyTextView = FindViewById<SpecialTextView>(Resource.Id.letterReplyTextView);
            letterReplyDivider = FindViewById(Resource.Id.letterReplyDivider);

            // One adapter is created per activity and attached to the grid; Bind later feeds it
            // items and a click action.
            letterAttachmentsGridAdapter = new LetterAttachmentsGridAdapter(LayoutInflater, uiThread);
            letterAttachmentsGridView.Adapter = letterAttachmentsGridAdapter;
        }
    }
}
