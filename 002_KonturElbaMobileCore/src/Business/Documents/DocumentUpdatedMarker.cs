/*
 * Records whether documents have changed. SetUpdated also calls SetNeedToUpdate on the shared
 * UIUpdatedMarker. IsUpdated reads the local flag and SetNotUpdated clears it;
 * DocumentsListViewModel.UpdateListIfEdited reads the flag and then clears it before reloading.
 */
namespace Kontur.Elba.Mobile.Core.Business.Documents
{
	public class DocumentUpdatedMarker
	{
		private readonly UIUpdatedMarker updatedMarker;
		private bool updated;

		public DocumentUpdatedMarker(UIUpdatedMarker updatedMarker)
		{
			this.updatedMarker = updatedMarker;
		}

		public void SetUpdated()
		{
			this.updatedMarker.SetNeedToUpdate();
			this.updated = true;
		}

		public void SetNotUpdated()
		{
			this.updated = false;
		}

		public bool IsUpdated()
		{
			return this.updated;
		}
	}
}
