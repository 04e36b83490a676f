/*
 * Two statuses, Status1 at 0 and Status2 at 1, each captioned with its numbered description.
 * ForPleasureClient equals Status1, and WithoutNds equals Status2.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileSimplifiedDocumentStatus
    {
        [EnumMemberDesc("1 — со счётом-фактурой, есть НДС")]
        Status1,
        [EnumMemberDesc("2 — без счёта-фактуры")]
        Status2,

        ForPleasureClient = Status1,
        WithoutNds = Status2,
    }
}
