/*
 * Declares no members, so its values come only from casts or default.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public enum MobileTaskType
    {
    }
}
