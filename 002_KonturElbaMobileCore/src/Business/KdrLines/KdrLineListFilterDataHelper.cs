/*
 * Extension methods that turn a filter's values into display captions, one per filter field,
 * falling back to a fixed caption when the value is absent.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public static class KdrLineListFilterDataHelper
    {
        public static string GetMoneyFormCaption(this KdrLineListFilterData documentListFilterData, MobileLegalFormType legalForm)
        {
            // FormOfMoney may be null here; how null is shown is left to GetDativeFormOfMoneyName.
            return documentListFilterData.FormOfMoney.GetDativeFormOfMoneyName(legalForm);
        }

        public static string GetTypeCaption(this KdrLineListFilterData documentListFilterData)
        {
            return documentListFilterData.Type.GetKdrLineIncomingFilterTypeName();
        }

        public static string GetTimeCaption(this KdrLineListFilterData documentListFilterData)
        {
            // A null period means no date limit, so a fixed all-time caption is shown instead of
            // the period's dates.
            return documentListFilterData.Period == null ? "За всё время" : documentListFilterData.Period.GetDDMMYYYY();
        }

        public static string GetContractorCaption(this KdrLineListFilterData documentListFilterData)
        {
            // A null contractor gives a fixed all-contractors caption.
            return documentListFilterData.Contractor == null ? "Все контрагенты" : documentListFilterData.Contractor.GetShortName();
        }
    }
}
