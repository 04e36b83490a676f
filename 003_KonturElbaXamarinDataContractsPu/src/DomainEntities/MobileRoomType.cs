/*
 * Room kinds with Russian captions. Flat (0) and Office (1) are explicit, and Placement takes 2
 * implicitly.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileRoomType
    {
        [EnumMemberDesc("Квартира")]
        Flat = 0,
        [EnumMemberDesc("Офис")]
        Office = 1,
        [EnumMemberDesc("Помещение")]
        Placement,
    }
}
