/*
 * Name/value string pair with no logic; MobileDocument holds an array of these.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileCustomPlaceholder
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
