/*
 * Decides whether the bonus or Black Friday offer block is shown for the current organization, and
 * supplies its title, text, button caption and the actions behind its buttons. Each member reads
 * the organization from OrganizationRepository again on every call, so results follow the latest
 * stored organization. The offer type a user dismissed is kept in organization key-value storage:
 * Cancel writes it and CanGetBonus reads it and may reset it. CanGetBonus builds on
 * CanGetBonusOnSettings, which does not look at that stored value.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen;

public class BonusBlocksManager
{
    /// <summary>
    /// Storage key for the offer type the user last dismissed.
    /// </summary>
    private const string canceledBonusValueKey = "canceledBonusValueKey";
    /// <summary>
    /// The only offer type whose dismissal hides the block in CanGetBonus.
    /// </summary>
    private const MobileSpecialOfferAppearanceType currentDisplayedBonus = MobileSpecialOfferAppearanceType.BonusMonth;

    private readonly NewOrganizationBonusHelper newOrganizationBonusHelper;
    private readonly ElbaWebLinkHelper elbaWebLinkHelper;
    private readonly OrganizationRepository organizationRepository;
    private readonly IOrganizationKeyValueStorage organizationKeyValueStorage;
    private readonly AnalyticsSender analyticsSender;
    private readonly ICurrentPlatformDetector currentPlatformDetector;

    public bool CanGetBonus
    {
        get
        {
            var organization = organizationRepository.Get();

            if (organization == null)
                return false;

            var curType = organization.SpecialOfferAppearanceType;
            // Null when nothing has been stored for this organization yet.
            var blockCanceledBonusType = (MobileSpecialOfferAppearanceType?)organizationKeyValueStorage.GetNullableInt(canceledBonusValueKey);
            // A missing value, or a dismissal of a different offer type than the current one, is
            // overwritten with Promocode. This lets a new offer appear again. Example: BonusMonth
            // was dismissed and the offer is now BlackFridayPromocode, so the value becomes
            // Promocode. This getter therefore writes to storage as a side effect.
            if (blockCanceledBonusType != MobileSpecialOfferAppearanceType.Promocode &&
                blockCanceledBonusType != curType)
            {
                organizationKeyValueStorage.Save(canceledBonusValueKey, (long)MobileSpecialOfferAppearanceType.Promocode);
                blockCanceledBonusType = MobileSpecialOfferAppearanceType.Promocode;
            }

            // Only a stored BonusMonth hides the block. Any other kept value leaves the decision
            // to CanGetBonusOnSettings.
            return CanGetBonusOnSettings && blockCanceledBonusType != currentDisplayedBonus;
        }
    }

    /// <summary>
    /// Falls back to Promocode when no organization is stored.
    /// </summary>
    public MobileSpecialOfferAppearanceType OfferType => organizationRepository.Get()?.SpecialOfferAppearanceType ?? MobileSpecialOfferAppearanceType.Promocode;

    public bool CanGetBonusOnSettings
    {
        get
        {
            var organization = organizationRepository.Get();
            // For Black Friday the offer is valid only while today falls inside the period, both
            // ends included. Otherwise only BonusMonth counts, and only when the new-organization
            // bonus is not available. With no organization the type is null, so the result is
            // false.
            return organization?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BlackFridayPromocode
                       ? DateTimeHelpers.Today >= organization?.SpecialOfferPeriod.StartDate &&
                         DateTimeHelpers.Today <= organization?.SpecialOfferPeriod.EndDate
                       : !newOrganizationBonusHelper.CanGetNewOrganizationBonus && organization?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BonusMonth;
        }
    }

    /// <summary>
    /// True for every type except BlackFridayPromocode, including when no organization is stored.
    /// </summary>
    public bool CanClose =>
        organizationRepository
            .Get()?
            .SpecialOfferAppearanceType
        != MobileSpecialOfferAppearanceType.BlackFridayPromocode;

    public BonusBlocksManager(
        NewOrganizationBonusHelper newOrganizationBonusHelper,
        ElbaWebLinkHelper elbaWebLinkHelper,
        OrganizationRepository organizationRepository,
        IOrganizationKeyValueStorage organizationKeyValueStorage,
        AnalyticsSender analyticsSender,
        ICurrentPlatformDetector currentPlatformDetector)
    {
        this.newOrganizationBonusHelper = newOrganizationBonusHelper;
        this.elbaWebLinkHelper = elbaWebLinkHelper;
        this.organizationRepository = organizationRepository;
        this.organizationKeyValueStorage = organizationKeyValueStorage;
        this.analyticsSender = analyticsSender;
        this.currentPlatformDetector = currentPlatformDetector;
    }

    public string GetText(bool settingsPage)
    {
        var organization = organizationRepository.Get();
        if (organization?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BlackFridayPromocode)
        {
            // The settings page shows no text for Black Friday.
            if (settingsPage) return null;
            var startMonth = organization?.SpecialOfferPeriod?.StartDate.Month;
            var endMonth = organization?.SpecialOfferPeriod?.EndDate.Month;
            // When the period stays inside one month, the start shows only its day number, because
            // the end date already carries the month. Example: a period from the 26th to the 29th
            // of one month gives "26" followed by the full end date. Spaces become non-breaking
            // spaces so a date is not split across lines.
            var date = startMonth != endMonth
                         ? organization?.SpecialOfferPeriod?.StartDate.FormatDayMonthGenitive().Replace(' ', '\u00A0')
                         : organization?.SpecialOfferPeriod?.StartDate.Day.ToString();
            var dat = organization?.SpecialOfferPeriod?.EndDate.FormatDayMonthGenitive().Replace(' ', '\u00A0');
            return $"Скидка на любой годовой тариф с\u00A0{date}\u00A0по\u00A0{dat}";
        }

        var date1 = organization?.SpecialOfferPeriod?.EndDate.FormatDayMonthGenitive().Replace(' ', '\u00A0');
        return $"При оплате любого годового тарифа до\u00A0{date1}";
    }

    public string GetTitle(bool settingsPage)
    {
        return organizationRepository.Get()?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BlackFridayPromocode
                   ? settingsPage
                         ? "Продлите Эльбу со скидкой 30%"
                         : "Чёрная пятница в Эльбе"
                   : "Месяц Эльбы в подарок";
    }

    public string GetButtonText()
    {
        // The discount wording is used only for Black Friday on iOS; every other case gets the
        // plain caption.
        var type = organizationRepository.Get()?.SpecialOfferAppearanceType;
        var currentPlatform = currentPlatformDetector.GetPlatform();
        return type == MobileSpecialOfferAppearanceType.BlackFridayPromocode && currentPlatform == MobilePlatform.Ios
                   ? "Оплатить со скидкой"
                   : "Оплатить";
    }

    public void Cancel()
    {
        // Records the current offer type as dismissed, which CanGetBonus compares against. This
        // dereferences the organization directly.
        organizationKeyValueStorage.Save(canceledBonusValueKey, (int)organizationRepository.Get().SpecialOfferAppearanceType);
    }

    public IActionResult GetBonus()
    {
        // Every type other than BlackFridayPromocode is reported under the BonusMonth label.
        var label = organizationRepository.Get()?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BlackFridayPromocode
                        ? "BlackFriday"
                        : "BonusMonth";
        analyticsSender.Send(label, "GetBonus");
        // The tariff-choice link is built inside a lambda, so it is resolved only when the action
        // runs.
        return new GoToUrlActionResult(() => elbaWebLinkHelper.Get("name=ChooseTariff"), true, false);
    }

    public IActionResult GoToTerms()
    {
        // The offer type picks both the analytics label and the terms document to open.
        var (label, url) = organizationRepository.Get()?.SpecialOfferAppearanceType == MobileSpecialOfferAppearanceType.BlackFridayPromocode
                               ? ("BlackFriday", "https://files.example/offers/black-friday-terms-2021.docx")
                               : ("BonusMonth", "https://disk.example/bonus-month-terms/download");
        analyticsSender.Send(label, "GoToTerms");
        return new GoToUrlActionResult(url, currentPlatformDetector.GetPlatform() == MobilePlatform.Ios, false);
    }
}
