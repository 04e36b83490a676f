/*
 * Tax receivers with implicit values 0 to 8, a gap at 9, then PfrInsuranceFloat 10, TradingFee 11,
 * SelfInsurance 12 and IndividualBusinessman 13. The aliases Fss and Pfr both equal
 * PfrInsuranceFixed (1), so code can't tell them apart.
 */
namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    // ReSharper disable InconsistentNaming
    public enum MobileTaxReceiver
    {
        PfrAccumulative,
        PfrInsuranceFixed,
        FssTraumatism,
        FssDisability,
        Ffoms,
        Tfoms,
        Ndfl,
        OwnFundsDisability,
        Dms,
        PfrInsuranceFloat = 10,
        TradingFee,

        SelfInsurance = 12,
        IndividualBusinessman = 13,

        Fss = PfrInsuranceFixed,
        Pfr = PfrInsuranceFixed,
        PensionContributions = PfrInsuranceFixed,
        PensionFundFromProfit = PfrInsuranceFloat,
        MedicalInsurance = Ffoms,
        MedicalContributions = Ffoms,
    }
}
