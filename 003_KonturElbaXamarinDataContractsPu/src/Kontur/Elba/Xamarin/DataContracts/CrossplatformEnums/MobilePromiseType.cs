/*
 * Twelve payment kinds with implicit values 0 to 11 and no aliases. The member order differs from
 * MobileTaxReceiver: Ndfl is 5 here but 6 there, so values from one enum can't be cast to the
 * other.
 */
namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    // ReSharper disable InconsistentNaming
    public enum MobilePromiseType
    {
        PfrAccumulative,
        PfrInsuranceFixed,
        FssTraumatism,
        FssDisability,
        Ffoms,
        Ndfl,
        NdflForDividend,
        Usn,
        SelfPfrInsuranceFloat,
        SelfPfrInsuranceFixed,
        SelfPfrAccumulative,
        SelfFfoms,
    }
}
