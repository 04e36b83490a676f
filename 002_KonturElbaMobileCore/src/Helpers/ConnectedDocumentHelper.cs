/*
 * Formats a linked document for display: its title with a "№" number suffix, and its date, which
 * becomes an empty string when the formatter returns null.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ConnectedDocumentHelper
    {
        public static string GetDocumentTitle(this ConnectedDocument connectedDocument)
        {
            return connectedDocument.Document.GetTitle() + " №" + connectedDocument.Document.Number;
        }

        public static string GetDocumentDate(this ConnectedDocument connectedDocument)
        {
            return connectedDocument.Document.Date.FormatDayMonthGenitiveForOnlyCurrentYear() ?? "";
        }
    }
}
