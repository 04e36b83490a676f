/*
 * Filter for the money-line list. Each Change method returns a new instance with one value
 * replaced and the rest copied, so the view model swaps whole objects instead of editing one in
 * place. Contractor, Period and IsCustomChoosedPeriod are assigned in the constructor but declared
 * on the base ListFilterData. Equals and GetHashCode let separately built filters holding the same
 * choices be compared.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListFilterData : ListFilterData<KdrLineListFilterData>
    {
        /// <summary>
        /// Tax receiver and year. The outer SelfInsurancePayment property has no setter, so it is
        /// fixed at construction, carried over by the Change methods and replaced only by
        /// ChangeSelfInsuranceTaxReceiver.
        /// </summary>
        public class SelfInsurancePaymentFilter
        {
            public MobileTaxReceiver? TaxReceiver { get; set; }

            public int Year { get; set; }
        }

        /// <summary>
        /// Null means no form-of-money filter. ChangeForm in the filter view model sets null when
        /// the tapped id is not in its options.
        /// </summary>
        public MobileFormOfMoney? FormOfMoney { get; set; }

        public KdrLineIncomingFilterType? Type { get; set; }

        public bool IsCustomChoosedBankAccount { get; set; }

        public BankAccount BankAccount { get; set; }

        public SelfInsurancePaymentFilter SelfInsurancePayment { get; }

        public static KdrLineListFilterData CreateEmpty()
        {
            // Type is All rather than null, and HaveData treats All as no type filter.
            return new KdrLineListFilterData(null, null, null, KdrLineIncomingFilterType.All, null, null);
        }

        /// <summary>
        /// Newtonsoft uses this constructor when deserializing and matches JSON properties to
        /// parameter names, which lets the get-only SelfInsurancePayment be restored.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public KdrLineListFilterData(
            Contractor contractor,
            MobileFormOfMoney? formOfMoney,
            MobileNullablePeriod period,
            KdrLineIncomingFilterType? type,
            BankAccount bankAccount,
            SelfInsurancePaymentFilter selfInsurancePayment,
            bool isCustomChoosedPeriod = false
        )
        {
            Type = type;
            Contractor = contractor;
            FormOfMoney = formOfMoney;
            Period = period;
            BankAccount = bankAccount;
            SelfInsurancePayment = selfInsurancePayment;
            IsCustomChoosedPeriod = isCustomChoosedPeriod;
        }

        /// <summary>
        /// A contractor's money of one direction (extraFilter: incoming or outgoing), nothing else
        /// filtered.
        /// </summary>
        public KdrLineListFilterData(Contractor contractor, KdrLineIncomingFilterType? extraFilter)
            : this(contractor, null, null, extraFilter, null, null)
        {
        }

        /// <summary>
        /// No isCustomChoosedPeriod is passed here or in the Change methods below it, so the copy
        /// has it false. Only ChangePeriod sets it.
        /// </summary>
        public KdrLineListFilterData ChangeSelfInsuranceTaxReceiver(SelfInsurancePaymentFilter selfInsurancePayment)
        {
            return new KdrLineListFilterData(Contractor, FormOfMoney, Period, Type, BankAccount, selfInsurancePayment);
        }

        public override KdrLineListFilterData ChangeContractor(Contractor newContractor)
        {
            return new KdrLineListFilterData(newContractor, FormOfMoney, Period, Type, BankAccount, SelfInsurancePayment);
        }

        public KdrLineListFilterData ChangeFormOfMoney(MobileFormOfMoney? newForOfMoney)
        {
            return new KdrLineListFilterData(Contractor, newForOfMoney, Period, Type, BankAccount, SelfInsurancePayment);
        }

        public KdrLineListFilterData ChangeType(KdrLineIncomingFilterType? type)
        {
            return new KdrLineListFilterData(Contractor, FormOfMoney, Period, type, BankAccount, SelfInsurancePayment);
        }

        public KdrLineListFilterData ChangeBankAccount(BankAccount bankAccount)
        {
            return new KdrLineListFilterData(Contractor, FormOfMoney, Period, Type, bankAccount, SelfInsurancePayment);
        }

        public override KdrLineListFilterData ChangePeriod(MobileNullablePeriod period, bool isCustomChoosedPeriod = false)
        {
            return new KdrLineListFilterData(Contractor, FormOfMoney, period, Type, BankAccount, SelfInsurancePayment, isCustomChoosedPeriod);
        }

        protected bool Equals(KdrLineListFilterData other)
        {
            // Contractor and BankAccount are compared by Id, so two separately loaded objects for
            // the same record match. Period counts as equal when both are null or Period.Equals
            // agrees.
            return FormOfMoney == other.FormOfMoney &&
                   Type == other.Type &&
                   IsCustomChoosedPeriod == other.IsCustomChoosedPeriod &&
                   (Period == null && other.Period == null || Period != null && Period.Equals(other.Period)) &&
                   Contractor?.Id == other.Contractor?.Id &&
                   BankAccount?.Id == other.BankAccount?.Id;
        }

        public override bool Equals(object obj)
        {
            // The exact runtime-type check makes an instance of any other type, derived ones
            // included, compare unequal.
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((KdrLineListFilterData) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a checked
            // build. A nullable enum without a value hashes to 0, like the null references below.
            unchecked
            {
                var hashCode = FormOfMoney.GetHashCode();
                hashCode = (hashCode * 397) ^ Type.GetHashCode();
                hashCode = (hashCode * 397) ^ FormOfMoney.GetHashCode();
                hashCode = (hashCode * 397) ^ IsCustomChoosedPeriod.GetHashCode();
                hashCode = (hashCode * 397) ^ (BankAccount != null ? BankAccount.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Contractor != null ? Contractor.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Period != null ? Period.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
