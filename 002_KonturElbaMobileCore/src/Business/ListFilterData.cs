/*
 * Holds a list filter's period, custom-period flag and contractor, with abstract methods that
 * return the changed filter as TData.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;

namespace Kontur.Elba.Mobile.Core.Business
{
    public abstract class ListFilterData<TData>
    {
        public MobileNullablePeriod Period { get; set; }
        public bool IsCustomChoosedPeriod { get; set; }

        public Contractor Contractor { get; set; }

        public abstract TData ChangeContractor(Contractor newContractor);

        public abstract TData ChangePeriod(MobileNullablePeriod period, bool isCustomChoosedPeriod = false);
    }

    public class ListFilterDataHelper
    {
        /// <summary>
        /// This single shared instance has a Guid.Empty id, which ShowChoosedContractorFilter
        /// treats as no contractor chip.
        /// </summary>
        public static readonly Contractor EmptyContractor = new Contractor { Id = Guid.Empty, Name = "Без контрагента"};
    }
}
