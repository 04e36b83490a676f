using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Variant for iOS, where the dismiss result alone does not close the modal.
    /// </summary>
    public class IosModalFilterSelectPeriodViewModel : FilterSelectPeriodViewModel
    {
        public IActionResult IosSave()
        {
            //Fix for ios, for some reason it don't close modal on DismissModalActionResult in normal ViewModel
            var result = base.Save();
            
            // Results from a custom select reaction are passed through unchanged; only a plain
            // dismiss is turned into Close.
            if (!(result is DismissModalActionResult))
                return result;

            var res = Close();
            return res;
        }
    }
}
