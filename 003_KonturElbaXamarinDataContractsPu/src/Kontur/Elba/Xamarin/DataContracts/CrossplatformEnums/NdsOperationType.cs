/*
 * VAT operation types with values starting at 1 and continuing implicitly to 8. Each is paired
 * with a caption constant from NdsOperationTypeCaptions and a UiSerialNumber. The serial numbers
 * don't follow value order: ElectronicForeignServices is value 7 but number 3, so ordering by
 * serial number places it right after ForeignServices. OperationWithPrincipalAccounting jumps to 9
 * and has neither attribute, and no member is 0.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    // ReSharper disable InconsistentNaming
    public enum NdsOperationType
    {
        /// <summary>
        /// The caption refers to a const string rather than a literal, because attribute arguments
        /// must be compile-time constants and a const satisfies that.
        /// </summary>
        [EnumMemberDesc(NdsOperationTypeCaptions.ForClient)]
        [UiSerialNumber(0)]
        ForClient = 1,
        [EnumMemberDesc(NdsOperationTypeCaptions.StatePurchase)]
        [UiSerialNumber(1)]
        StatePurchase,
        [EnumMemberDesc(NdsOperationTypeCaptions.ForeignServices)]
        [UiSerialNumber(2)]
        ForeignServices,
        [EnumMemberDesc(NdsOperationTypeCaptions.ForeignGoods)]
        [UiSerialNumber(4)]
        ForeignGoods,
        [EnumMemberDesc(NdsOperationTypeCaptions.PurchaseAsAgent)] 
        [UiSerialNumber(5)]
        PurchaseAsAgent,
        [EnumMemberDesc(NdsOperationTypeCaptions.SellAsAgent)]
        [UiSerialNumber(6)]
        SellAsAgent,
        /// <summary>
        /// Declared seventh with value 7, but its serial number is 3, so it sits between
        /// ForeignServices (2) and ForeignGoods (4).
        /// </summary>
        [EnumMemberDesc(NdsOperationTypeCaptions.ElectronicForeignServices)]
        [UiSerialNumber(3)]
        ElectronicForeignServices,
        [EnumMemberDesc(NdsOperationTypeCaptions.DeliveryByStateContract)]
        [UiSerialNumber(7)]
        DeliveryByStateContract,

        OperationWithPrincipalAccounting = 9,
    }

    /// <summary>
    /// Caption texts kept as const strings so the attributes above can use them and other code can
    /// read the same text.
    /// </summary>
    public static class NdsOperationTypeCaptions
    {
        public const string ForClient = "продажа с НДС по просьбе клиента";
        public const string StatePurchase = "аренда или покупка гос.имущества";
        public const string ForeignServices = "заказ услуг у иностранной фирмы, которая не состоит на учёте в России";
        public const string ForeignGoods = "покупка товаров у иностранной фирмы, которая не состоит на учёте в России";
        public const string PurchaseAsAgent = "покупка с НДС по агентскому договору от своего имени для клиентов-принципалов на ОСНО";
        public const string SellAsAgent = "продажа с НДС по агентскому договору от своего имени";
        public const string ElectronicForeignServices = "оплата электронных услуг Апворк и других иностранных фирм, которые не состоят на учёте в России";
        public const string DeliveryByStateContract = "поставка по госконтракту";
    }
}
