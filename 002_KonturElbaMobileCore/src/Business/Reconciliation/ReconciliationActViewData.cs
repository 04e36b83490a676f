/*
 * Holds the precomputed display values for one reconciliation act, which the detail and list view
 * models read instead of formatting the act themselves.
 */
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class ReconciliationActViewData
    {
        public ReconciliationAct ReconciliationAct { get; set; }
        
        public string StateText { get; set; }
        
        public decimal? Sum { get; set; }
        
        public ContractorReconciliationInitialSumType SumType { get; set; }
        
        public string DescriptionText { get; set; }

        public string DatePeriod { get; set; }
        
        public string DatePeriodWithYear { get; set; }
    }
}
