/*
 * Hex RGB color strings marking a document's status as bad, good or normal.
 */
namespace Kontur.Elba.Mobile.Core.UI
{
    public class ElbaCrossplatformColors
    {
        public const string DocumentStatusBad = "#F57C00";
        public const string DocumentStatusGood = "#388E3C";
        public const string DocumentStatusNormal = "#A0A0A0";
    }
}
