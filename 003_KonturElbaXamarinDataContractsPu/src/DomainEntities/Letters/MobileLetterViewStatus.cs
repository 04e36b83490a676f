/*
 * Letter statuses with explicit values 0 to 7; NotDelivered (0) and NotDelivered2 (1) are distinct
 * values, not aliases.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters
{
    public enum MobileLetterViewStatus
    {
        NotDelivered = 0,
        NotDelivered2 = 1,
        Delivered = 2,
        DecryptionFailed = 3,
        SignatureVerificationFailed = 4,
        Corrupted = 5,
        ImSynFail = 6,
        NotDeliveredToTaxOffice = 7,
    }
}
