/*
 * Groups the bank and cash sync data arrays into one object so both travel together.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class MobileBankAndCashSyncData
    {
        public MobileBankSyncData[] BankSyncData { get; set; }
        public MobileCashSyncData[] CashSyncData { get; set; }
    }
}
