/*
 * An item counts as empty when it holds nothing but default values.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	public static class DocumentItemHelpers
	{
		public static bool IsEmpty(this DocumentItem item)
		{
			// A quantity of one still counts as empty, as do a null sum and an empty name.
			return item.Price == decimal.Zero
				&& (item.Sum == null || item.Sum == decimal.Zero)
				&& (item.Quantity == decimal.Zero || item.Quantity == decimal.One)
				&& string.IsNullOrEmpty(item.ProductName);
		}
	}
}
