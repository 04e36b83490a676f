/*
 * Pairs a MobileNullablePeriod with a NeedSave flag for callers to check.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class MobilePeriodResult
    {
        public MobileNullablePeriod Period { get; set; }
        public bool NeedSave { get; set; }
    }
}
