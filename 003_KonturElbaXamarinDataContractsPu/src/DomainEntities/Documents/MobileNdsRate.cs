/*
 * VAT rate choice with values 0 to 4. WithoutNds (0) and Nds0 (1) are distinct, so having no rate
 * differs from a zero rate. Zero, Rate0 and NDS0 equal Nds0, not WithoutNds.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileNdsRate
    {
        WithoutNds = 0,
        Nds0 = 1,
        Nds10 = 2,
        Nds18 = 3,
        Nds20 = 4,

        /// <summary>
        /// _1_more is one more alias of WithoutNds (0).
        /// </summary>
        _1_more = WithoutNds,
        Without = WithoutNds,
        HasNoNds = WithoutNds,
        NoNds = WithoutNds,
        NdsNone = WithoutNds,
        FreeNDS = WithoutNds,
        Zero = Nds0,
        Rate0 = Nds0,
        NDS0 = Nds0,
        Ndsp10 = Nds10,
        Rate10 = Nds10,
        NDS10 = Nds10,
        Ndsp18 = Nds18,
        Rate18 = Nds18,
        NDS18 = Nds18,
        Ndsp20 = Nds20,
        Rate20 = Nds20,
        NDS20 = Nds20,
    }
}
