/*
 * Shows the fixed contributions of a self-insurance task as two read-only sums, one per tax
 * receiver, using the information and taskIdentity it inherits. The organization's registration
 * date is read once in the constructor. The subtitle uses it to explain that the sums were
 * calculated from that date.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsuranceFixedSumViewModel : SelfIncuranceTwoSumEditingViewModel
    {
        private readonly DateTime? organizationRegistrationDate;
        public SelfInsuranceFixedSumViewModel(OrganizationRepository organizationRepository)
        {
            // Loaded only at construction, so a later change to the organization is not reflected
            // here.
            organizationRegistrationDate = organizationRepository.Get().RegistrationDate;
        }

        public override string Title => "Фиксированная часть";
        /// <summary>
        /// Adds up every Fss fixed contribution and formats it with kopecks and spaces; with no Fss
        /// entries it shows zero.
        /// </summary>
        public override string Sum1 => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.FixedContributions.Where(x => x.Type == MobileTaxReceiver.Fss).Sum(x => x.Sum));
        public override string SumHint1 => "Страховая часть пенсии";
        public override string SumWarning1 => null;
        public override string Sum2 => MoneyHelpers.FormatMoneyWithCopecksAndSpaces(information.FixedContributions.Where(x => x.Type == MobileTaxReceiver.Ffoms).Sum(x => x.Sum));
        public override string SumHint2 => "Медицинское страхование";
        public override string SumWarning2 => null;

        public override string Subtitle
        {
            get
            {
                // The subtitle appears only in the year of registration. For example, registration
                // in 2023 with a 2023 task shows the date, while a 2024 task gets null.
                if(organizationRegistrationDate != null && organizationRegistrationDate.Value.Year == taskIdentity.Year) 
                    return "Сумма страховых взносов рассчитана с учётом даты регистрации ИП – " + organizationRegistrationDate.FormatAsDateAndMonthAndYearShort();

                return null;
            }
        } 
        /// <summary>
        /// Both sums are always derived from the task's fixed contributions, so this screen never
        /// allows editing them.
        /// </summary>
        public override bool EditingEnabled => false;
    }
}
