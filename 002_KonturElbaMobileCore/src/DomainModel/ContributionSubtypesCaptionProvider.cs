/*
 * Maps contribution payment subtypes to Russian display captions in one static dictionary that is
 * built once and shared by all callers. Only eight subtypes have entries.
 * ContributionSubtypesHelper.GetCaption checks ContainsKey first and returns its "Не указан"
 * fallback for null or for any subtype missing here. A subtype without a caption therefore shows
 * the fallback rather than throwing there.
 */
using System.Collections.Generic;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public static class ContributionSubtypesCaptionProvider
    {
        public static Dictionary<MobileContributionPaymentSubtype, string> Captions { get; } = new Dictionary
            <MobileContributionPaymentSubtype, string>()
            {
                { MobileContributionPaymentSubtype.FundedPension, "Накопительная часть пенсии (за 2013 г. и ранее)" },
                { MobileContributionPaymentSubtype.IncomeHigher300kContribution, "1% от дохода свыше 300 000 р. (за 2014-2016 годы)" },
                { MobileContributionPaymentSubtype.MedicalInsurance, "Медицинское страхование" },
                { MobileContributionPaymentSubtype.OccupationalInjuryInsurance, "Травматизм" },
                { MobileContributionPaymentSubtype.SocialSecurityDisabilityBenefits, "Компенсация пособий по нетрудоспособности из ФСС" },
                { MobileContributionPaymentSubtype.TemporaryDisabilityInsurance, "Временная нетрудоспособность" },
                { MobileContributionPaymentSubtype.UnfundedPension, "Страховая часть пенсии" },
                { MobileContributionPaymentSubtype.TFOMS, "ТФОМС (за 2011 г. и ранее)" },
            };
    }
}
