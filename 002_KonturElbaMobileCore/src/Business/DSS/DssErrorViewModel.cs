/*
 * Abstract base for screens that report a DSS error: subclasses set Message, MessageTitle and
 * State through the protected setters, supply the close button text and decide which action
 * Complete returns.
 */
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    public abstract class DssErrorViewModel : ElbaViewModel
    {
        public string Message { get; protected set; }
        public string MessageTitle { get; protected set; }
        public DssErrorState State { get; protected set; }
        /// <summary>
        /// The title is always empty for every subclass unless one overrides it again.
        /// </summary>
        public override string Title => "";

        public abstract string CloseButtonText { get; }

        protected DssErrorViewModel()
        {
        }
        
        public abstract IActionResult Complete();
    }
}
