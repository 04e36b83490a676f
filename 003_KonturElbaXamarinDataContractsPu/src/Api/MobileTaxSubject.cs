namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    /// <summary>
    /// Флаг "Расчет за себя"
    /// </summary>
    public enum MobileTaxSubject
    {
        Staff = 0,
        Self = 1,

        Org = 2,
        BoilerOrGarage = 3,
    }

}
