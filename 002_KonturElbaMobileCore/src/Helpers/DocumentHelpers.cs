/*
 * Classifies document types as outgoing, incoming or shareable using the fixed type lists, maps
 * document statuses to a Normal or Bad level, and reformats a camel-case placeholder name into
 * separate lowercase words.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	public static class DocumentHelpers
	{
		public static bool IsIncoming(this MobileDocumentType documentType)
		{
			// Any type not in the outgoing list counts as incoming, including types added later.
			return !documentType.IsOutcoming();
		}

		public static bool IsOutcoming(this MobileDocumentType documentType)
		{
			return MobileDocumentTypesOutgoing.Types.Contains(documentType);
		}

		public static string FormatCustomPlaceholderName(string placeholderName)
		{
			// Multiple spaces are collapsed first. After that, the characters are split into
			// pieces wherever char.IsUpper holds, every piece after the first is decapitalized,
			// and the pieces are joined with single spaces.
			placeholderName = placeholderName.CollapseMultipleSpaces();
			if (String.IsNullOrEmpty(placeholderName))
				return placeholderName;

			return placeholderName
				.ToCharArray()
				.SplitBy(char.IsUpper)
				.Select(x => new string(x.ToArray()))
				.Select((x, i) => i > 0 ? x.Decapitalize() : x)
				.JoinStrings(" ");
		}

		public static bool CanShare(this MobileDocumentType type)
		{
			// A type can be shared only if it is outgoing and not in the warehouse-only list.
			return MobileDocumentTypesOutgoing.Types.Contains(type)
					&& !MobileDocumentTypesForWarehouseOnly.Types.Contains(type);
		}

		public static DocumentStatusLevel GetStatusLevel(this MobileDocumentStatus status)
		{
			// Only Sent, ResentWithRejected, BadFormat and
			// FailedToReceiveDocumentRecallingConfirmation are Bad; every other status, listed or
			// not, is Normal.
			switch (status)
			{
				case MobileDocumentStatus.Sent:
					return DocumentStatusLevel.Bad;
				case MobileDocumentStatus.ResentWithUnconfirmed:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.Local:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.SentBeforeAgreement:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.Delivered:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.ResentWithRejected:
					return DocumentStatusLevel.Bad;
				case MobileDocumentStatus.SuccessfullySent:
				case MobileDocumentStatus.SentAfterRejection:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.BadFormat:
					return DocumentStatusLevel.Bad;
				case MobileDocumentStatus.WaitingToRecallDocumentSending:
					return DocumentStatusLevel.Normal;
				case MobileDocumentStatus.FailedToReceiveDocumentRecallingConfirmation:
					return DocumentStatusLevel.Bad;
				default:
					return DocumentStatusLevel.Normal;
			}
		}
	}
}
