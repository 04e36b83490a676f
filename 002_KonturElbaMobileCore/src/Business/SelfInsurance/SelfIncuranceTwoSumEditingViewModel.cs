/*
 * Base for self-insurance screens that show two sums, each with a hint and a warning, plus an
 * optional subtitle. Subclasses supply all the texts and the editing flag. This class only stores
 * the init data and provides default change actions that do nothing.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public abstract class SelfIncuranceTwoSumEditingViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformation>
    {
        protected MobileSelfInsuranceTaskInfo information;
        protected MobileTaskIdentity taskIdentity;
        protected DomainModel.ReportingTask task;

        /// <summary>
        /// Keeps the task both whole and by its identity, so data.Task must be non-null or reading
        /// Identity throws.
        /// </summary>
        public void Init(SelfInsuranceViewModelInitInformation data)
        {
            information = data.Information;
            taskIdentity = data.Task.Identity;
            task = data.Task;
        }

        public abstract string Sum1 { get;}
        public abstract string SumHint1 { get;}
        public abstract string SumWarning1 { get;}
        public abstract string Sum2 { get;}
        public abstract string SumHint2 { get;}
        public abstract string SumWarning2 { get;}
        /// <summary>
        /// Derived from the subclass's Subtitle, so it is never set directly.
        /// </summary>
        public bool ShowSubtitle => StringHelpers.IsFilled(Subtitle);
        public abstract string Subtitle { get;}
        public abstract bool EditingEnabled { get; }
        
        /// <summary>
        /// The default tap handler does nothing, and subclasses may override it and ChangeSum2.
        /// </summary>
        public virtual IActionResult ChangeSum1()
        {
            return new NoActionResult();
        }
        public virtual IActionResult ChangeSum2()
        {
            return new NoActionResult();
        }
    }
}
