/*
 * Builds the Russian caption texts for the money list filter. One overload turns a whole filter
 * into an ordered array of short chip texts. The other overloads each caption a single filter part
 * and return an empty string when that part is absent. The organization's legal form is read once
 * in the constructor and shapes the wording of form-of-money names; ChangeLegalFormForTest
 * replaces it.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListViewFilterTextGenerator
    {
        /// <summary>
        /// Read once at construction, so a later change to the organization's legal form is not
        /// picked up by an existing instance.
        /// </summary>
        private MobileLegalFormType legalForm;

        public KdrLineListViewFilterTextGenerator(OrganizationRepository organizationRepository)
        {
            legalForm = organizationRepository.Get().LegalForm;
        }

        public void ChangeLegalFormForTest(MobileLegalFormType LegalForm)
        {
            legalForm = LegalForm;
        }

        /// <summary>
        /// Returns an empty array when the filter has no data; otherwise only the parts that are
        /// set are added, always in the order type, form of money, bank account, contractor,
        /// period.
        /// </summary>
        public string[] GetText(KdrLineListFilterData filterData, IphoneVersion iphoneVersion = IphoneVersion.Other)
        {
            if (!filterData.HaveData()) return new string[0];

            var texts = new List<string>();
            if (filterData.Type == KdrLineIncomingFilterType.Debit)
                texts.Add("только поступления");
            if (filterData.Type == KdrLineIncomingFilterType.Credit)
                texts.Add("только списания");
            if (filterData.FormOfMoney.HasValue)
                texts.Add(filterData.FormOfMoney.Value.GetDativeFormOfMoneyName(legalForm).ToLowerInvariant());
            if (filterData.BankAccount != null)
            {
                var bankAccountNumberCaption = filterData.BankAccount.GetNumberCaptionWithCenterSplit();
                // Truncation runs only when a specific iPhone version is passed: Iphone5 and
                // Iphone7 keep 30 characters, other versions 44. For example, a 35-character
                // caption on Iphone5 becomes its first 30 characters plus "...", 33 in all.
                if (iphoneVersion != IphoneVersion.Other)
                {
                    int maxLength;
                    switch (iphoneVersion)
                    {
                        case IphoneVersion.Iphone5:
                        case IphoneVersion.Iphone7:
                            maxLength = 30;
                            break;

                        default:
                            maxLength = 44;
                            break;
                    }
                    if (bankAccountNumberCaption.Length > maxLength)
                        bankAccountNumberCaption = bankAccountNumberCaption.Substring(0, maxLength) + "...";
                }
                texts.Add(bankAccountNumberCaption);
            }
            if (filterData.Contractor != null)
                texts.Add(filterData.Contractor.GetShortName());
            if (filterData.Period != null)
                texts.Add(filterData.Period.GetDDMMYYYY().ToLowerInvariant());

            return texts.ToArray();
        }

        /// <summary>
        /// Debit gives "Поступления" and Credit gives "Списания"; null or any other value, such as
        /// All, gives an empty string. Unlike the array overload, the text starts with a capital
        /// letter.
        /// </summary>
        public string GetText(KdrLineIncomingFilterType? type)
        {
            return type.HasValue
                ? (type == KdrLineIncomingFilterType.Debit
                    ? "Поступления"
                    : type == KdrLineIncomingFilterType.Credit ? "Списания" : "")
                : "";
        }

        public string GetText(MobileFormOfMoney? form)
        {
            return form?.GetDativeFormOfMoneyName(legalForm) ?? "";
        }

        public string GetText(DomainModel.BankAccounts.BankAccount bankAccount)
        {
            return bankAccount?.GetNumberCaptionWithCenterSplit() ?? "";
        }

        /// <summary>
        /// Uses a different name formatter from the array overload, which calls GetShortName;
        /// likewise the period overload below uses GetShortSpellingPeriod rather than GetDDMMYYYY.
        /// </summary>
        public string GetText(DomainModel.Contractors.Contractor contractor)
        {
            return contractor != null ? contractor.GetContractorNameWithEndSplitIfNeed() : "";
        }

        public string GetText(MobileNullablePeriod period)
        {
            return period != null ? period.GetShortSpellingPeriod() : "";
        }
    }
}
