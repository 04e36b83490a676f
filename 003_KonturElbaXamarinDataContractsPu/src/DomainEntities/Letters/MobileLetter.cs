/*
 * Organization-owned letter with subject, date, text, fund name and type, and a view status. Flags
 * record direction, demand, read and encryption state.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters
{
    public class MobileLetter : MobileOrganizationEntity
    {
        public string Subject { get; set; }

        public DateTime Date { get; set; }

        public string Text { get; set; }

        public string FundName { get; set; }

        public MobileFundType FundType { get; set; }

        public MobileLetterViewStatus Status { get; set; }

        public string Comment { get; set; }

        public bool Read { get; set; }

        /// <summary>
        /// Nullable; left null when there is no referenced letter.
        /// </summary>
        public Guid? ReplyTo { get; set; }

        public bool IsIncoming { get; set; }

        public bool IsDemand { get; set; }

        public string DeclineReason { get; set; }

        /// <summary>
        /// Array of attachment id/name pairs; with no initializer this is null unless set.
        /// </summary>
        public MobileLetterAttachment[] LetterAttachments { get; set; }

        public bool IsEncrypted { get; set; }
    }
}
