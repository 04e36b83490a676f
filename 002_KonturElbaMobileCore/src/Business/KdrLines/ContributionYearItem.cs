/*
 * Holds an optional year and its display title, both fixed at construction.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class ContributionYearItem
    {
        public int? Year { get; }
        public string Title { get; }

        public ContributionYearItem(int? year, string title)
        {
            Year = year;
            Title = title;
        }
    }
}
