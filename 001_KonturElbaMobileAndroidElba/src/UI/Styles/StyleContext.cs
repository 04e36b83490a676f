/*
 * Pairs the shown page with its native activity for styles to read.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.AndroidElba.Screens;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class StyleContext
    {
        public IPage Page { get; set; }
        public IBaseElbaActivity Native { get; set; }
    }
}
