/*
 * Holds the display state of one letter attachment: its id and name taken from the domain
 * attachment, its loaded preview streams, and a status whose changes notify a single callback.
 */
using System;
using System.IO;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
	public class LetterAttachmentViewData
    {
        public Action OnStatusChanged;

		private LetterAttachmentStatus status;
		public LetterAttachmentStatus Status
        {
			get => status;
            set
            {
                // Assigning the current status again does nothing, so OnStatusChanged fires only
                // on a real change.
                if (status == value) return;
                status = value;
                OnStatusChanged?.Invoke();
            }
        }
		
		public Stream[] Previews { get; set; }
		public bool PreviewsAvailable => !Previews.IsEmpty();

		public Guid FileId { get; set; }
        public string FileName { get; set; }

		public LetterAttachmentViewData(MobileLetterAttachment attachment)
		{
            FileName = attachment.Name;
            FileId = attachment.ContentId;
        }
	}
}
