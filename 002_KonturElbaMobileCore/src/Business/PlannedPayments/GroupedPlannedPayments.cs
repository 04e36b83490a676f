/*
 * Holds one titled group of planned payment view items as an observable collection, so a bound
 * list can show the items under one shared heading.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class GroupedPlannedPayments : ObservableCollection<PlannedPaymentViewData>
    {
        public string Title { get; set; }

        public GroupedPlannedPayments(IEnumerable<PlannedPaymentViewData> plannedPayments, string title)
        {
            Title = title;
            foreach (var plannedPayment in plannedPayments)
            {
                Add(plannedPayment);
            }
        }
    }
}
