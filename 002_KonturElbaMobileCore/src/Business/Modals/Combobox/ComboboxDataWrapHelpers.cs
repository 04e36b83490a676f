/*
 * Turns a sequence of items into combobox entries and marks at most one of them as selected by
 * comparing each item with a current value. Both public methods build the same wrapped sequence
 * and share AddSelected, which runs lazily and only takes effect when the final ToArray enumerates
 * it. The dictionary form puts the resulting array under a single key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
	public static class ComboboxDataWrapHelpers
	{
		public static Dictionary<string, ComboboxDataWrap<TData>[]> WrapToComboboxDataWrapDictionary<TData>(this IEnumerable<TData> items, TData currentItem = default(TData),
			Func<TData, TData, bool> equalityComparer = null)
		{
			var list = items.Select((item, index) => new ComboboxDataWrap<TData> {Data = item});
			// For a non-nullable value type this test is always true, so even the default value
			// gets matched and marked.
			if (currentItem != null)
			{
				list = list.AddSelected(currentItem, equalityComparer);
			}

			return new Dictionary<string, ComboboxDataWrap<TData>[]>
			{
				{string.Empty, list.ToArray()}
			};
		}

		public static ComboboxDataWrap<TData>[] WrapToComboboxDataWrapArray<TData>(this IEnumerable<TData> items, TData currentItem, Func<TData, TData, bool> equalityComparer = null)
		{
			var list = items.Select((item, index) => new ComboboxDataWrap<TData> {Data = item});
			if (currentItem != null)
			{
				list = list.AddSelected(currentItem, equalityComparer);
			}

			return list.ToArray();
		}

		private static IEnumerable<ComboboxDataWrap<TData>> AddSelected<TData>(this IEnumerable<ComboboxDataWrap<TData>> comboboxDataWraps, TData selectedValue, Func<TData, TData, bool> equalityComparer)
		{
			bool anySelected = false;
			foreach (var comboboxDataWrap in comboboxDataWraps)
			{
				var selected = IsEquals(selectedValue, comboboxDataWrap.Data, equalityComparer);
				if (selected)
				{
					// A second match throws while ToArray is enumerating, so the ArgumentException
					// comes out of the public method that was called.
					if (anySelected)
					{
						throw new ArgumentException("ComboboxDataWrapHelpers: equalityComparer is incorrect");
					}

					anySelected = true;
				}

				comboboxDataWrap.Selected = selected;
				yield return comboboxDataWrap;
			}
		}

		private static bool IsEquals<TData>(TData item1, TData item2, Func<TData, TData, bool> equalityComparer)
		{
			// The comparer can only add matches: when it returns false, Equals on the selected
			// value still decides.
			if (equalityComparer != null && equalityComparer(item1, item2))
			{
				return true;
			}

			return item1.Equals(item2);
		}
	}
}
