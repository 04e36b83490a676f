/*
 * Modal editor for a contractor note. The caller reads Output after the page closes. The Result
 * carries the entered text and Success, which becomes true only through Save, so closing any other
 * way reports false.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class CreateContractorCommentViewModel : ElbaViewModel, IModalPage
    {
        private readonly OfflineAnalytics offlineAnalitics;
        public override string Title { get { return "Заметка"; } }

        public string CommentText { get; set; }
        private bool Success { get; set; }

        public bool CanSave
        {
            // Null or whitespace-only text cannot be saved.
            get { return StringHelpers.EmptyIfNull(CommentText).Trim().IsFilled(); }
        }

        public CreateContractorCommentViewModel(OfflineAnalytics offlineAnalitics)
        {
	        this.offlineAnalitics = offlineAnalitics;
        }

        public object Output()
        {
            return new Result(CommentText, Success);
        }

        public IActionResult Save()
        {
            // Success is set before Close so that the Result built by Output reflects the save.
            Success = true;
            offlineAnalitics.SendEvent("CreateContractorCommentSuccess");
            return Close();
        }

        public class Result
        {
            public string CommentText { get; private set; }
            public bool Success { get; private set; }

            public Result(string commentText, bool success)
            {
                CommentText = commentText;
                Success = success;
            }
        }
    }
}
