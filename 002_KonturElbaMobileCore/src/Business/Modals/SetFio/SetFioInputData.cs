/*
 * Input for the full-name dialog: the current name, a post and the page title.
 */
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.Core.Business.Modals.SetFio
{
	public class SetFioInputData
	{
		public Fullname Fio { get; set; }
		public string Post { get; set; }
		public string Title { get; set; }
	}
}
