/*
 * Contribution payment subtypes with explicit values 0 to 14, so each member's number does not
 * depend on its position; Ip1percent is 1 and TFOMS is 14.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobileContributionPaymentSubtype
    {
        Individual = 0,
        Ip1percent = 1,
        Org = 2,
        Pfr1percent = 3,
        Fss = 4,
        Mobilization = 5,
        PensionContribution = 6,
        MedicalInsurance = 7,
        FundedPension = 8,
        UnfundedPension = 9,
        IncomeHigher300kContribution = 10,
        OccupationalInjuryInsurance = 11,
        SocialSecurityDisabilityBenefits = 12,
        TemporaryDisabilityInsurance = 13,
        TFOMS = 14,
    }
}
