/*
 * Error screen for letter DSS operations. Init copies the state, title and message, turning
 * message newlines into <br> tags, and Complete closes the screen.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterDssErrorViewModel : DssErrorViewModel, IInitableModel<LetterDssErrorViewModel.InitData>
    {
        public override string CloseButtonText => "Вернуться назад";

        public override IActionResult Complete()
        {
            return ElbaViewModel.Close();
        }

        public void Init(InitData data)
        {
            State = data.State;
            // A null message stays null.
            Message = data.Message?.Replace("\n", "<br>");
            MessageTitle = data.Title;
        }

        public class InitData
        {
            public string Message { get; set; }
            public DssErrorState State { get; set; }
            public string Title { get; set; }
        }
    }
}
