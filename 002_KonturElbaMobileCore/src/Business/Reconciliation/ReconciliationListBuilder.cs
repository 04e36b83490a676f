/*
 * Supplies pages of one contractor's reconciliation acts as list view data, newest by creation
 * time first. ContractorId must be set before GetItems runs, because the query filters on it.
 * Build turns each act into display text and sum fields, and it also accepts null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class ReconciliationListBuilder : IListSourceProvider<ReconciliationActViewData>
    {
        private readonly IOrganizationScope organizationScope;

        public Guid ContractorId { get; set; }

        public ReconciliationListBuilder(IOrganizationScope organizationScope)
        {
            this.organizationScope = organizationScope;
        }

        public IEnumerable<ReconciliationActViewData> GetItems(int skip, int take)
        {
            // The first ToArray ends the query after Skip and Take, so Build runs on loaded acts
            // rather than inside the query.
            return this.organizationScope
                .Select<DomainModel.ReconciliationAct.ReconciliationAct>()
                .Where(x => x.ContractorId == this.ContractorId)
                .OrderByDescending(x => x.Created)
                .Skip(skip)
                .Take(take)
                .ToArray()
                .Select(Build)
                .ToArray();
        }

        /// <summary>
        /// With a null act, the period and state texts are empty, while the sum helpers and date
        /// formatters receive null values.
        /// </summary>
        public static ReconciliationActViewData Build(ReconciliationAct x)
        {
            var periodText = default(MobilePeriod);

            if (x != null)
            {
                periodText = new MobilePeriod()
                {
                    StartDate = x.StartDate,
                    EndDate = x.EndDate
                };
            }

            var datePeriod = x != null ? DateTimeHelpers.GetSpellingPeriod(periodText) : "";

            // DatePeriod holds the spelled-out period and falls back to an empty string;
            // DatePeriodWithYear joins both dates in GetDDMMYYYY form with a dash.
            return new ReconciliationActViewData()
            {
                ReconciliationAct = x,
                StateText = x != null ? ReconciliationActHelper.GetSumString(x) : "",
                Sum = ReconciliationActHelper.GetAbsoluteSum(x?.TotalSum),
                SumType = ReconciliationActHelper.GetSumType(x?.TotalSum),
                DescriptionText = "Акт сверки от " + DateTimeHelpers.FormatDayMonthGenitiveForOnlyCurrentYear(x?.Created),
                DatePeriod = datePeriod ?? "",
                DatePeriodWithYear = DateTimeHelpers.GetDDMMYYYY(x?.StartDate) + "–" + DateTimeHelpers.GetDDMMYYYY(x?.EndDate)
            };
        }

        public IEnumerable<ReconciliationActViewData> GetFilteredByTextItems(int skip, int take, string searchText)
        {
            return new ReconciliationActViewData[0];
        }
    }
}
