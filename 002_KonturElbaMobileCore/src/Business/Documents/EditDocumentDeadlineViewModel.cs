/*
 * A modal view model that edits a document's payment deadline as a number of days. Init must run
 * first to load the original days, the current deadline date and the document date. Save runs the
 * DeadlineValidator rule registered in Define, sets NeedToSave and asks for the screen to close.
 * Output then returns the edited days if Save got that far, otherwise the original value, so
 * closing without saving gives back what came in. The text under the field counts days from the
 * document date when days are set, and otherwise describes the existing deadline date.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class EditDocumentDeadlineViewModel : ElbaViewModel, IInitableModel<EditDocumentDeadlineViewModel.InitData>, IDefineValidation, IModalPage
    {
        private readonly DeadlineService deadlineService;

        public override string Title => "Срок оплаты";

        /// <summary>
        /// Kept from Init so that Output can return the unchanged value when the screen closes
        /// without a successful Save.
        /// </summary>
        private decimal? OldDeadlineDays { get; set; }

        private DateTime? CurrentDeadlineDate { get; set; }

        private DateTime? DocumentDate { get; set; }

        public decimal? DeadlineDays { get; set; }

        private bool NeedToSave { get; set; }
        
        /// <summary>
        /// The days section is also shown when only a fixed deadline date is known, even if the day
        /// count is empty.
        /// </summary>
        public bool ShowDeadlineDays => DeadlineDays.HasValue || CurrentDeadlineDate.HasValue;

        public EditDocumentDeadlineViewModel(DeadlineService deadlineService)
        {
            this.deadlineService = deadlineService;
        }

        public string DeadlineUnderText
            =>
                DeadlineDays.HasValue
                    ? deadlineService.GetDeadlineText(DocumentDate, DeadlineDays, DeadlineMode.Notforce)
                    : deadlineService.GetDeadlineText(CurrentDeadlineDate, DeadlineMode.Notforce);

        public void Init(InitData data)
        {
            OldDeadlineDays = data.Days;
            this.DeadlineDays = data.Days;
            CurrentDeadlineDate = data.CurrentDeadlineDate;
            this.DocumentDate = data.DocumentDate;
        }

        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => DeadlineDays, new DeadlineValidator());
        }

        public object Output()
        {
            // Example: Init with 10 days, user types 15 but leaves without saving, so Output
            // returns 10; after Save it returns 15.
            return NeedToSave ? DeadlineDays : OldDeadlineDays;
        }

        public IActionResult Save()
        {
            // Validation comes first so that NeedToSave is set only after the DeadlineDays rule
            // from Define has been checked.
            validation.AssertValidation();
            NeedToSave = true;
            return new CloseScreenActionResult();
        }

        public class InitData
        {
            private readonly decimal? deadlineDays;

            public InitData(DateTime? documentDate, DateTime? currentDeadlineDate, decimal? deadlineDays)
            {
                CurrentDeadlineDate = currentDeadlineDate;
                DocumentDate = documentDate;
                this.deadlineDays = deadlineDays;
                // A negative count is dropped, for example -3 becomes null, so the screen falls
                // back to CurrentDeadlineDate. A null count compares false here and stays null.
                if (Days < 0)
                {
                    this.deadlineDays = null;
                }
            }

            public DateTime? DocumentDate { get; }

            public decimal? Days => deadlineDays;

            public DateTime? CurrentDeadlineDate { get; }
        }
    }
}
