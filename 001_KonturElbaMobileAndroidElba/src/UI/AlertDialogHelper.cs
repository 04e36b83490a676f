/*
 * Shows alert dialogs while catching Java runtime errors and logging them as warnings. It
 * remembers the dialogs it showed so HideAll can dismiss those still open.
 */
using System.Collections.Generic;
using Android.App;

using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class AlertDialogHelper
    {
        private readonly ILog log;
        /// <summary>
        /// Only dialogs whose Show call succeeded are added here.
        /// </summary>
        private readonly List<AlertDialog> shown = new List<AlertDialog>();

        public AlertDialogHelper(ILog log)
        {
            this.log = log;
        }

        public void ShowSafe(AlertDialog alertDialog)
        {
            try
            {
                alertDialog.Show();
                // Dialogs that are no longer showing are pruned on each new show, so the list does
                // not keep dismissed ones.
                shown.RemoveAll(x => !x.IsShowing);
                shown.Add(alertDialog);
            }
            catch (Java.Lang.RuntimeException rex)
            {
                this.log.Warning("AlertDialogHelper -> ShowSafe()", rex);
            }
        }

        /// <summary>
        /// Closes the dialogs shown here (alerts, wait windows, pickers) that are still open.
        /// </summary>
        public void HideAll()
        {
            // Iterates a copy, so dismissing a dialog cannot disturb the enumeration of the list.
            foreach (var dialog in shown.ToArray())
                if (dialog.IsShowing)
                    dialog.Dismiss();
            shown.Clear();
        }
    }
}
