/*
 * Organization-owned letter row in the Letter table, with subject, text, fund, status, direction
 * and read flags, and attachments kept as a JSON string column. Two composite indexes, each keyed
 * on organization first and direction last, serve listing by date and filtering by read state.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;

namespace Kontur.Elba.Mobile.Core.DomainModel.Letters
{
	[Table("Letter")]
	public class Letter : OrganizationEntity, IDefineIndexes<Letter>
	{
		public string Subject { get; set; }
		public DateTime Date { get; set; }
		public string Text { get; set; }

		public string FundName { get; set; }
		public MobileFundType FundType { get; set; }
		public MobileLetterViewStatus Status { get; set; }

		public string Comment { get; set; }
		public bool Read { get; set; }
		public Guid? ReplyTo { get; set; }
		public bool IsIncoming { get; set; }
		public bool IsDemand { get; set; }
		public bool IsEncrypted { get; set; }
		public string DeclineReason { get; set; }

		/// <summary>
		/// Ignore keeps this property out of the table; AttachmentsValue holds the stored form.
		/// </summary>
		[Ignore]
		public MobileLetterAttachment[] Attachments
		{
			get
			{
				// A null or empty column is first set to the JSON of an empty array, so reading a
				// new letter returns an empty array and also writes AttachmentsValue.
				if (string.IsNullOrEmpty(AttachmentsValue))
					AttachmentsValue = JsonSerializer.SerializeToString(new MobileLetterAttachment[0]);
				// Each read builds a new array, so changes persist only by assigning Attachments.
				return JsonSerializer.Deserialize<MobileLetterAttachment[]>(AttachmentsValue).ToArray();
			}
			set => AttachmentsValue = JsonSerializer.SerializeToString(value);
		}

		public string AttachmentsValue { get; set; }

		public void Define(IndexBuilder<Letter> builder)
		{
			builder.Index(
				p => p.OrganizationId,
				p => p.Date,
				p => p.IsIncoming);
			builder.Index(
				p => p.OrganizationId,
				p => p.Read,
				p => p.IsIncoming);
		}
	}
}
