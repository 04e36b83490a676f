/*
 * Keeps a fixed list of tax types with captions and filters it for the current organization. Get
 * looks a type up in the main list, then in the additional one. GetList reads the organization
 * from the repository and keeps the main entries whose legal-form and credit conditions match. It
 * then appends trading fee when requested, and the "other taxes" entry last.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class TaxTypeReference
    {
        private readonly Organizations.OrganizationRepository organizationRepository;

        public TaxTypeReference(Organizations.OrganizationRepository organizationRepository)
        {
            this.organizationRepository = organizationRepository;
        }

        private static readonly TaxTypeItem[] Reference =
        {
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Usn,
                Caption = "УСН",
                UseInTax = false
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Patent,
                Caption = "Патент",
                ExactLegalForm = MobileLegalFormType.Entrepreneur,
                UseInTax = false
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Nds,
                Caption = "НДС",
                UseInTax = false
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Ndfl,
                Caption = "НДФЛ",
                UseInTax = true
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Envd,
                Caption = "ЕНВД",
                UseInTax = false
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Ndf6Doc,
                Caption = "НДФЛ с дивидендов",
                UseInTax = false,
                ExactLegalForm = MobileLegalFormType.Entrepreneur,
                ExactIsCredit = true
            },
        };

        /// <summary>
        /// GetList reaches these entries by position, index 0 for trading fee and index 1 for other
        /// taxes, so reordering this array changes what it appends.
        /// </summary>
        private static readonly TaxTypeItem[] AdditionalReference =
        {
            new TaxTypeItem
            {
                TaxType = MobileTaxType.TradingFee,
                Caption = "Торговый сбор",
                UseInTax = true
            },
            new TaxTypeItem
            {
                TaxType = MobileTaxType.Others,
                Caption = "Другие налоги",
                UseInTax = false
            }
        };

        /// <summary>
        /// Returns null for a type found in neither array. SingleOrDefault throws if a type appears
        /// twice in one array.
        /// </summary>
        public static TaxTypeItem Get(MobileTaxType taxType)
        {
            return Reference.SingleOrDefault(x => x.TaxType == taxType) ??
                   AdditionalReference.SingleOrDefault(x => x.TaxType == taxType);
        }

        public IEnumerable<TaxTypeItem> GetList(bool isCredit, bool mustPayTradingFee)
        {
            var organization = organizationRepository.Get();
            // An entry passes when every condition it sets matches. For example, the dividend NDFL
            // entry needs an Entrepreneur legal form and isCredit true, while entries with no
            // conditions always pass. TradingFee is excluded here so it can appear only through
            // mustPayTradingFee.
            var list = Reference.Where(x => (!x.ExactLegalForm.HasValue || x.ExactLegalForm.Value == organization.LegalForm)
                                            && (!x.ExactIsCredit.HasValue || x.ExactIsCredit.Value == isCredit)
                                            && x.TaxType != MobileTaxType.TradingFee)
                .ToArray();
            if (mustPayTradingFee)
            {
                list = list.Append(AdditionalReference[0]).ToArray();
            }
            list = list.Append(AdditionalReference[1]).ToArray();
            return list;
        }
    }
}
