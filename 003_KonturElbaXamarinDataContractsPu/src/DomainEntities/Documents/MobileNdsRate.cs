namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileNdsRate
    {
        /// <summary>
        /// Nds18 and Nds20 are separate values, so a rate change adds a member rather than changing
        /// one.
        /// </summary>
        WithoutNds = 0,
        Nds0 = 1,
        Nds10 = 2,
        Nds18 = 3,
        Nds20 = 4,
    }
}
