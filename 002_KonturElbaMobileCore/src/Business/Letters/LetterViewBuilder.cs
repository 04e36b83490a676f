/*
 * Provides pages of letters for the list screen and turns each Letter into display-ready
 * LetterViewData. GetIncomingLetters chooses which side the repository returns, and the view model
 * sets it when the tab changes. Text search is not supported, so the filtered query always comes
 * back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterViewBuilder : IListSourceProvider<LetterViewData>
    {
        private readonly LetterRepository letterRepository;

        public bool GetIncomingLetters { get; set; }

        public LetterViewBuilder(LetterRepository letterRepository)
        {
            this.letterRepository = letterRepository;
        }

        public IEnumerable<LetterViewData> GetFilteredByTextItems(int skip, int take, string searchText)
        {
            // Every search text returns an empty sequence, so list filtering never finds letters.
            return Array.Empty<LetterViewData>();
        }

        public IEnumerable<LetterViewData> GetItems(int skip, int take)
        {
            // Skip and take page the repository query for the current direction. ToArray builds
            // every view item at once.
            var letters = letterRepository.GetLetters(skip, take, GetIncomingLetters).Select(Build).ToArray();	
            return letters;
        }

        public static LetterViewData Build(Letter letter)
        {
            return new LetterViewData(letter);
        }
    }

    public class LetterViewData
    {
        public Guid Id { get; private set; }

        public string Subject { get; private set; }

        public string FundName { get; private set; }

        public string DateString { get; private set; }

        public string Status { get; private set; }

        public string ErrorText { get; private set; }

        public bool IsEncrypted { get; private set; }

        public bool IsError { get; private set; }

        public bool IsIncoming { get; private set; }

        public bool Read { get; private set; }

        public LetterViewData(Letter letter)
        {
            Id = letter.Id;

            Subject = letter.Subject.TrimSafe();
            FundName = LetterHelpers.FormatFundName(letter);
            DateString = LetterHelpers.FormatDate(letter);
            // Outgoing letters always count as read. For example, an outgoing letter with Read
            // false gives !false || false = true.
            Read = !letter.IsIncoming || letter.Read;
            (Status, IsError) = LetterHelpers.GetStatus(letter);
            IsEncrypted = letter.IsEncrypted;
            IsIncoming = letter.IsIncoming;

            // Comment and DeclineReason are joined with CRLF only for error letters. Other letters
            // keep ErrorText null.
            ErrorText = IsError ? StringHelpers.CreateSeparatedString("\r\n", letter.Comment, letter.DeclineReason) : null;
        }
    }
}
