/*
 * Carries the outcome of a combobox: whether the choice should be saved and which value was
 * chosen, both set once through the constructor.
 */
using SimpleContainer.Attributes;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
	public class ComboboxResult<TData>
	{
		public bool NeedSave { get; private set; }

		public TData SelectedValue { get; private set; }

		[UsedImplicitly]
		public ComboboxResult(bool needSave, TData selectedValue)
		{
			this.NeedSave = needSave;
			this.SelectedValue = selectedValue;
		}
	}
}
