/*
 * Key/value string option that also carries MobileEntity's id, revision and deletion fields.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileKeyValueApplicationOption : MobileEntity
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
