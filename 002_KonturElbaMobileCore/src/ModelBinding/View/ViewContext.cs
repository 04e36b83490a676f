/*
 * Per-screen state handed to view observers: the model, page, binder and native controller. A
 * string-keyed property bag lets observers keep their own values between calls.
 */
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public class ViewContext
    {
        public ViewContext()
        {
            Properties = new Dictionary<string, object>();
        }

        public ElbaViewModel Model { get; set; }

        public IPage Page { get; set; }

        public ModelBinder Binder { get; set; }

        public Dictionary<string, object> Properties { get; private set; }

        public object NativeController { get; set; }
    }
}
