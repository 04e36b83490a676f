/*
 * Builds the pages of KdrLine rows shown in a list. Each page is read either from the organization
 * scope, narrowed by FilterData, or by ids from the text search index. Each page is then turned
 * into view items with contractor name, linked document count, currency symbol and display date,
 * and date header rows are added between them. For any page after the first, one extra earlier
 * record is read so PrepareHeaders knows the last date already shown, and that record is then
 * dropped. Contractor ids that cannot be found locally raise a flag on ForceContractorsSyncHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// List screens pull pages through the IListSourceProvider GetItems(skip, take) call, which
    /// applies FilterData.
    /// </summary>
    public class KdrLineViewBuilder : IListSourceProvider<KdrLineListViewData>
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IProfiler profiler;
        private readonly KdrLineSearchIndexRepository kdrLineSearchIndexRepository;
        private readonly PaymentReferencesProvider paymentReferencesProvider;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly ForceContractorsSyncHelper forceContractorsSyncHelper;

        /// <summary>
        /// Operation type codes accepted by the self-insurance filter in GetItems; the query there
        /// also excludes the second code, so only the first and third pass.
        /// </summary>
        private static readonly string[] IpContributionsOperationTypes = {
            "б_уплатаСтрахВзносЗаИП",
            "б_возвратПереплатыСтрахВзносЗаИП",
            "к_уплатаСтрахВзносЗаИП"
        };

        /// <summary>
        /// Read on every filtered GetItems call; the text search path ignores it.
        /// </summary>
        public KdrLineListFilterData FilterData { get; set; }

        public KdrLineViewBuilder(IOrganizationScope organizationScope,
                                  IProfiler profiler,
                                  KdrLineSearchIndexRepository kdrLineSearchIndexRepository,
                                  PaymentReferencesProvider paymentReferencesProvider,
                                  ICurrentPlatformDetector currentPlatformDetector,
                                  ForceContractorsSyncHelper forceContractorsSyncHelper)
        {
            this.organizationScope = organizationScope;
            this.profiler = profiler;
            this.kdrLineSearchIndexRepository = kdrLineSearchIndexRepository;
            this.paymentReferencesProvider = paymentReferencesProvider;
            this.currentPlatformDetector = currentPlatformDetector;
            this.forceContractorsSyncHelper = forceContractorsSyncHelper;
            // Starts with an empty filter so FilterData is never null before a caller sets it.
            FilterData = KdrLineListFilterData.CreateEmpty();
        }

        public IEnumerable<KdrLineListViewData> GetItems(int skip, int take)
        {
            // Paging from the list source always applies FilterData.
            return GetItems(skip, take, true);
        }

        public IEnumerable<KdrLineListViewData> GetFilteredByTextItems(int skip, int take, string searchText)
        {
            // An empty search shows every record, with FilterData switched off rather than
            // applied.
            if(string.IsNullOrEmpty(searchText))
                return GetItems(skip, take, false);

            using(profiler.Step("GetKdrLineList"))
            {
                using(profiler.Step("GetKdrLineIds"))
                {
                    // Only the first page may open with a date header, because there is no earlier
                    // row to compare dates with.
                    bool firstData = skip == 0;
                    if(skip != 0)
                    {
                        // As in GetItems, take is raised by one; with skip 20 and take 20, ids
                        // 19..39 are read and id 19 is dropped.
                        skip--;
                        take++;
                    }

                    // The index supplies the ids for this page; the records themselves are loaded
                    // below.
                    Guid[] kdrLinesIds = kdrLineSearchIndexRepository.GetKdrLineIds(skip, take, searchText).ToArray();

                    using(profiler.Step("GetKdrLines"))
                    {
                        // Loading by id does not keep the index order, so the records are sorted
                        // again by date and then by RemoteUpdated.
                        KdrLine[] result = organizationScope.Select<KdrLine>().Where(x => kdrLinesIds.Contains(x.Id))
                                                            .OrderByDescending(x => x.Date)
                                                            .ThenByDescending(x => x.RemoteUpdated)
                                                            .ToArray();
                        string[] preparedSearchText = PrepareHighlightedText(searchText);
                        var kdrLineListViewData = BuildViews(result, preparedSearchText).ToList();
                        // An empty page is returned without headers, since PrepareHeaders reads
                        // the first item when skip was nonzero.
                        if(!kdrLineListViewData.Any())
                            return kdrLineListViewData;

                        return PrepareHeaders(firstData, kdrLineListViewData, preparedSearchText);
                    }
                }
            }
        }

        [NotNull]
        private IEnumerable<KdrLineListViewData> GetItems(int skip, int take, bool useFilter)
        {
            using(profiler.Step("GetKdrLineList"))
            {
                bool firstData;
                using(profiler.Step("GetKdrLines"))
                {
                    firstData = skip == 0;
                    // Reading one earlier row lets PrepareHeaders compare the first new row's date
                    // with the last row of the previous page; without it every page would open
                    // with a header, even when the date continues.
                    if(skip != 0)
                    {
                        skip--;
                        take++;
                    }

                    // The sort is applied before the filters and before Skip/Take, so page
                    // boundaries depend on this Date then Created order staying the same between
                    // calls.
                    var query = organizationScope.Select<KdrLine>()
                                                 .OrderByDescending(x => x.Date)
                                                 .ThenByDescending(x => x.Created);

                    if(useFilter)
                    {
                        if(FilterData.FormOfMoney != null)
                            query = query.Where(x => x.FormOfMoney == FilterData.FormOfMoney);

                        if(FilterData.Contractor != null)
                        {
                            // A contractor whose Id is Guid.Empty stands for "no contractor" and
                            // selects rows with a null ContractorId.
                            if(FilterData.Contractor.Id == Guid.Empty)
                                query = query.Where(x => x.ContractorId == null);
                            else
                                query = query.Where(x => x.ContractorId == FilterData.Contractor.Id);
                        }

                        // Any filter type other than Credit or Debit leaves both kinds of row in
                        // the result.
                        if(FilterData.Type == KdrLineIncomingFilterType.Credit)
                            query = query.Where(x => x.IsCredit);
                        if(FilterData.Type == KdrLineIncomingFilterType.Debit)
                            query = query.Where(x => !x.IsCredit);

                        if(FilterData.BankAccount != null)
                            query = query.Where(x => x.BankAccountId == FilterData.BankAccount.Id);

                        if(FilterData.Period != null)
                        {
                            // Both period bounds are inclusive.
                            query = query.Where(x => x.Date >= FilterData.Period.StartDate && x.Date <= FilterData.Period.EndDate);
                        }

                        if(FilterData.SelfInsurancePayment != null)
                        {
                            var filter = FilterData.SelfInsurancePayment;
                            MobileContributionPaymentSubtype contributionSubtype;
                            // Only pension and medical receivers map to a contribution subtype;
                            // any other receiver throws ArgumentOutOfRangeException.
                            switch(filter.TaxReceiver)
                            {
                            case MobileTaxReceiver.PensionContributions:
                                contributionSubtype = MobileContributionPaymentSubtype.PensionContribution;
                                break;
                            case MobileTaxReceiver.MedicalContributions:
                                contributionSubtype = MobileContributionPaymentSubtype.MedicalInsurance;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                            }

                            // Keeps ruble rows of the chosen subtype and year whose operation code
                            // is one of the payment codes, leaving out the refund code.
                            query = query.Where(x => x.CurrencyCharCode == "RUB" &&
                                                     x.ContributionSubtype == contributionSubtype &&
                                                     IpContributionsOperationTypes.Contains(x.OperationTypeCode) &&
                                                     x.ContributionYear == (int?)filter.Year &&
                                                     x.OperationTypeCode != "б_возвратПереплатыСтрахВзносЗаИП");
                        }
                    }

                    // Skip and Take run after all filters, so the page counts only matching rows.
                    KdrLine[] result = query.Skip(skip).Take(take).ToArray();
                    var kdrLineListViewData = BuildViews(result).ToList();

                    if(kdrLineListViewData.Any())
                    {
                        var newList = PrepareHeaders(firstData, kdrLineListViewData);
                        AddSumItemIfNeed(newList);
                        return newList;
                    }

                    // This call adds nothing, because AddSumItemIfNeed requires a non-empty list.
                    AddSumItemIfNeed(kdrLineListViewData);
                    return kdrLineListViewData;
                }
            }
        }

        /// <summary>
        /// Adds a date header row before each row whose date differs from the one before. For
        /// example, if a later page reads rows dated 5, 5 and 4 March, the first row is dropped and
        /// its date is remembered, the second row gets no header, and the third gets a "4 March"
        /// header.
        /// </summary>
        private List<KdrLineListViewData> PrepareHeaders(bool firstData, List<KdrLineListViewData> result, string[] highlightedText = null)
        {
            var newList = new List<KdrLineListViewData>();
            DateTime? prevDate = null;
            highlightedText = highlightedText ?? new string[0];

            bool isFirstData = false;
            if(!firstData)
            {
                // Holds the date of the extra row read ahead, which is the last date already on
                // screen.
                prevDate = result.First().KdrLine.Date.Date;
            }

            foreach(var kdrLineListViewData in result)
            {
                // The first row of a later page was only read to supply prevDate, so it is not
                // added to the list.
                if(!isFirstData && !firstData)
                {
                    isFirstData = true;
                }
                else
                {
                    // On the first page prevDate starts as null, so the first row always gets a
                    // header.
                    if(prevDate == null || prevDate.Value != kdrLineListViewData.KdrLine.Date)
                    {
                        prevDate = kdrLineListViewData.KdrLine.Date.Date;
                        newList.Add(new KdrLineListViewData
                            {
                                Mode = KdrLineListViewData.ViewMode.Date,
                                Date = DateTimeHelpers.FormatAsDateAndMonthAndOptionalYear(kdrLineListViewData.KdrLine.Date),
                                HighlightedText = highlightedText
                            });
                    }

                    newList.Add(kdrLineListViewData);
                }
            }

            return newList;
        }

        private void AddSumItemIfNeed(List<KdrLineListViewData> result)
        {
            // Adds a total row only while the self-insurance filter is set, the page is non-empty
            // and the platform is Android.
            if(FilterData.SelfInsurancePayment != null && result.Any() && currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
            {
                // Header rows carry no KdrLine and are skipped, so the total covers only the
                // payment rows on this page.
                result.Add(new KdrLineListViewData
                    {
                        Mode = KdrLineListViewData.ViewMode.Sum,
                        Sum = result.Where(x => x.KdrLine != null).Sum(x => x.KdrLine.Sum)
                    });
            }
        }

        /// <summary>
        /// Runs lazily, so the contractor and bank account lookups happen on first enumeration; the
        /// callers materialize the result with ToList.
        /// </summary>
        private IEnumerable<KdrLineListViewData> BuildViews(KdrLine[] kdrLines, string[] highlightedText = null)
        {
            highlightedText = highlightedText ?? new string[0];
            IDictionary<Guid, Contractor> contractors = GetContractors(kdrLines);
            // Bank account currencies are loaded once per call and then looked up by account id
            // for each row.
            var bankAccountsCurrencyCode = organizationScope.Select<BankAccount>()
                                                            .ToArray()
                                                            .ToDictionary(x => x.Id, x => x.CurrencyCharCode);
            var currentYear = DateTimeHelpers.Now.Year;
            foreach(var kdrLine in kdrLines)
            {
                var kdrLineId = kdrLine.Id;
                // Gets the bill ids linked to this payment; only those that exist as Document
                // records are counted below.
                var docsIds = organizationScope.Select<PaymentBillRelation>()
                                               .Where(x => x.PaymentId == kdrLineId)
                                               .ToArray()
                                               .Select(x => x.BillId)
                                               .ToArray();

                // Uses the account currency when the row's bank account is known, and rubles
                // otherwise; an empty symbol also falls back to rubles.
                var currencySymbol = kdrLine.BankAccountId.HasValue && bankAccountsCurrencyCode.ContainsKey(kdrLine.BankAccountId.Value)
                                         ? MoneyHelpers.GetCurrencySymbol(bankAccountsCurrencyCode[kdrLine.BankAccountId.Value])
                                         : MoneyHelpers.GetRubCurrencySumbol();

                // Dates in the current year use the genitive day-month form; dates in other years
                // use the GetDDMMYYYY form, which includes the year.
                var listViewData = new KdrLineListViewData
                    {
                        KdrLine = kdrLine,
                        ContractorName = GetContractorName(kdrLine, contractors),
                        ConnectedDocumentsCount = organizationScope.Select<Document>().Where(x => docsIds.Contains(x.Id)).Count(),
                        CurrencySumbol = currencySymbol.IsFilled()
                                             ? currencySymbol
                                             : MoneyHelpers.GetRubCurrencySumbol(),
                        IsNewMonth = false,
                        Date = kdrLine.Date.Year == currentYear
                                   ? DateTimeHelpers.FormatDayMonthGenitive(kdrLine.Date)
                                   : DateTimeHelpers.GetDDMMYYYY(kdrLine.Date),
                        HighlightedText = highlightedText
                    };

                yield return listViewData;
            }
        }

        private string[] PrepareHighlightedText(string searchText)
        {
            // Normalizes the search text into lowercase tokens to highlight; for example
            // "Alpha-Beta*" becomes ["alpha", "beta"].
            return searchText.TrimSafe()
                             .ToLowerInvariant()
                             .Replace("ё", "е")
                             .Replace("  ", " ")
                             .Replace("*", "")
                             .Split(new[] { ' ', '-', '_' });
        }

        [NotNull]
        private string GetContractorName(KdrLine kdrLine, IDictionary<Guid, Contractor> contractors)
        {
            // A contractor that is found locally gives its short name; otherwise the free-text
            // name stored on the line is used.
            var contractorName = kdrLine.ContractorId.HasValue && contractors.ContainsKey(kdrLine.ContractorId.Value)
                                     ? contractors[kdrLine.ContractorId.Value].GetShortName()
                                     : kdrLine.OtherTypeContractorName;

            if(contractorName.IsFilled())
                return contractorName;
            // When no name is available, the caption depends on whether the operation's
            // counterparty is a person.
            return IsEmployee(kdrLine) ? "Сотрудник не указан" : "Без контрагента";
        }

        private bool IsEmployee(KdrLine kdrLine)
        {
            var operationType = paymentReferencesProvider.GetOperationTypeByKdrLine(kdrLine);
            // Entrepreneur and Person contractor types both count as employee-like.
            return operationType.ContractorType == MobileContractorType.Entrepreneur || operationType.ContractorType == MobileContractorType.Person;
        }

        private IDictionary<Guid, Contractor> GetContractors(IEnumerable<KdrLine> kdrLines)
        {
            var contractorIds = kdrLines.Where(p => p.ContractorId.HasValue).Select(x => x.ContractorId.Value).ToArray();
            using(profiler.Step("GetContractors"))
            {
                var result = organizationScope.Select<Contractor>().Where(x => contractorIds.Contains(x.Id)).ToArray().ToDictionary(x => x.Id);
                // If any requested contractor id is missing locally, a flag is set that asks for a
                // contractor sync; the rows still get fallback names.
                if(contractorIds.Except(result.Keys).Any())
                {
                    forceContractorsSyncHelper.SetGetUnknownContractorsFound();
                }
                return result;
            }
        }
    }
}
