/*
 * Calendar day kinds: Holiday is 0 and the default value, and Workday is 1.
 */
namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformWorkCalendar
{
    public enum CrossplatformWorkCalendarItemType
    {
        Holiday = 0,
        Workday = 1,
    }
}
