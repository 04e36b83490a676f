namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    public enum MobileSpecialOfferAppearanceType
    {
        /// <summary>Отсутствие особенностей оформления</summary>
        None = 1,
        /// <summary>Серьёзные чёрные баннера</summary>
        BlackFriday = 2,
        /// <summary>Вторая скидка с px_skidka_ekonom (economDiscountOfferPercentage)</summary>
        EconomDiscountOffer = 4,
        /// <summary>Бесплатный квартал при покупке пакетного предложения на квартал</summary>
        QuarterPlusQuarter = 5,
        /// <summary>Бесплатный месяц при покупке пакетного предложения на год в рамках пакетного предложения "Стабильный заработок"</summary>
        ExtraMonthForNonRenewersOffer = 6,

        /// <summary>
        /// This value and TestSpecialOffer leave 3 and 8 to 99 unused.
        /// </summary>
        EnvdCancellationOffer = 7,
        TestSpecialOffer = 100,

        Promocode = 8,
        BonusMonth = 9,
        SelfSignUp = 10,
        NewDesign = 11,

        BlackFridayPromocode = BlackFriday,
    }
}
