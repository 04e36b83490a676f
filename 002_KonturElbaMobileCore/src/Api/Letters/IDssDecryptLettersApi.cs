/*
 * Starts decrypting the letters that share the current letter's certificate, then polls status by
 * that letter id and a DSS saga id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
	public interface IDssDecryptLettersApi
	{
		Task<MobileBeginDssOperationResult> BeginDecryptLettersWithSameCertificate(Guid currentLetterId);
		Task<MobileDssOperationStatus> GetDecryptionStatus(Guid currentLetterId, Guid dssSagaId);
	}
}
