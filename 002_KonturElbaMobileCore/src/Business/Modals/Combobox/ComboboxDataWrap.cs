/*
 * One combobox entry: the data, plus flags for being selected and for being the last item.
 */
namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
	public class ComboboxDataWrap<TData>
	{
		public TData Data { get; set; }
		public bool Selected { get; set; }
		public bool LastItem { get; set; }
	}
}
