/*
 * Carries the step 1 task info and the task identity into step 2; both are set once in the
 * constructor and can't be changed from outside afterwards.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmProcessingViewStep2ModelInputData
    {
        public SzvmProcessingViewStep2ModelInputData(MobileSzvmTaskInfo mobileSzvmTaskInfo, MobileTaskIdentity taskIdentity)
        {
            MobileSzvmTaskInfo = mobileSzvmTaskInfo;
            TaskIdentity = taskIdentity;
        }

        public MobileSzvmTaskInfo MobileSzvmTaskInfo { get; private set; }

        public MobileTaskIdentity TaskIdentity { get; private set; }
    }
}
