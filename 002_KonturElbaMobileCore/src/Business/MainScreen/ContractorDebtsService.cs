/*
 * Builds the list of contractor debts for the main screen from the organization's locally stored
 * info. Debtors are ordered by sum, largest first. Each is converted into a display row with a
 * plural-aware count caption and a contractor name looked up by id. Rows without a filled name are
 * dropped, and the last remaining row is flagged as last.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen;

public class ContractorDebtsService
{
    private readonly CurrentOrganizationLocalInfoRepository currentOrganizationLocalInfoRepository;
    private readonly IOrganizationScope organizationScope;

    public ContractorDebtsService(CurrentOrganizationLocalInfoRepository currentOrganizationLocalInfoRepository, IOrganizationScope organizationScope)
    {
        this.currentOrganizationLocalInfoRepository = currentOrganizationLocalInfoRepository;
        this.organizationScope = organizationScope;
    }

    public ContractorsDebt[] GetDebtsSorted()
    {
        // Filtering comes after conversion because the name is only known after the contractor
        // lookup. Sorting first keeps the descending order among the rows that survive.
        var contractorsDebts = currentOrganizationLocalInfoRepository.GetLocalInfo()
                                                                     .Debtors
                                                                     .OrderByDescending(x => x.Sum)
                                                                     .Select(ConvertToContractorsDebtor)
                                                                     .Where(x => x.ContractorName.IsFilled())
                                                                     .ToArray();
        // The flag is set after filtering so it lands on a row that is actually shown. An empty
        // result returns an empty array with nothing flagged.
        var lastDebt = contractorsDebts.LastOrDefault();
        if (lastDebt != null)
            lastDebt.IsLast = true;
        return contractorsDebts;
    }

    private ContractorsDebt ConvertToContractorsDebtor(MobileDebtor x)
    {
        return new ContractorsDebt
        {
            ContractorId = x.ContractorId,
            Count = $"{StringHelpers.Plural(x.Count, "Не оплачен", "Не оплачено")} {x.Count} {StringHelpers.Plural(x.Count, "счёт", "счёта", "счетов")}",
            Sum = Convert.ToDecimal(x.Sum),
            ContractorName = organizationScope.GetByIdOrDefault<Contractor>(x.ContractorId).GetShortName()
        };
    }
}

public class ContractorsDebt
{
    public Guid ContractorId { get; set; }
    public string ContractorName { get; set; }
    public decimal Sum { get; set; }
    public string Count { get; set; }
    /// <summary>
    /// Set only by GetDebtsSorted, on the final element of the returned array.
    /// </summary>
    public bool IsLast { get; set; }
}
