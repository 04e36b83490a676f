/*
 * A plain holder for how one document row is shown in a list. It pairs the domain Document with
 * ready-made texts, sums, recognition data and display flags. It has only settable auto-properties
 * and no logic, so nothing keeps a flag such as HaveContractorName in step with its value.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentViewData
    {
        public string ContractorName { get; set; }

        public bool HaveContractorName { get; set; }

        public Document Document { get; set; }

        public decimal? Sum { get; set; }

        public decimal? NdsSum { get; set; }

        public string Comment { get; set; }

        public string FirstItem { get; set; }

        public bool HavePreview { get; set; }

        public bool ShowComment { get; set; }

        public bool HaveScan { get; set; }

        /// <summary>
        /// This is an array, so a row can highlight several fragments; nothing assigns a default,
        /// so it stays null until a caller sets it.
        /// </summary>
        public string[] HighlightedText { get; set; }

        public bool IsRecognitionItem { get; set; }

        public string RecognitionTitle { get; set; }

        public RecognizedDocument RecognitionData { get; set; }

        /// <summary>
        /// These first/last flags are set by whoever builds the list, so rows can be grouped; this
        /// class does not derive them from position.
        /// </summary>
        public bool IsFirstRecognizedItem { get; set; }

        public bool IsLastRecognizedItem { get; set; }

        public bool IsLastItem { get; set; }

        public bool IsSelected { get; set; }

        public string[] Files { get; set; }

        public bool HaveSent { get; set; }
        public bool HaveConnectedMoney { get; set; }

        public string Status { get; set; }

        public bool ShowDiadocImage { get; set; }
    }
}
