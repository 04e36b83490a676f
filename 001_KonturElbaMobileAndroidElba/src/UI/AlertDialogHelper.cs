using Android.App;

using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class AlertDialogHelper
    {
        private readonly ILog log;

        public AlertDialogHelper(ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Showing a dialog can throw a Java runtime exception, for example when its window is
        /// gone; that is logged as a warning and the dialog is not shown.
        /// </summary>
        public void ShowSafe(AlertDialog alertDialog)
        {
            try
            {
                alertDialog.Show();
            }
            catch (Java.Lang.RuntimeException rex)
            {
                this.log.Warning("AlertDialogHelper -> ShowSafe()", rex);
            }
        }
    }
}
