/*
 * Flag for contractor edits. SetUpdated also asks the shared UIUpdatedMarker for a UI refresh. The
 * contractor list reads the flag with IsUpdated and clears it with SetNotUpdated.
 */
namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorUpdatedMarker
    {
        private readonly UIUpdatedMarker updatedMarker;
        private bool updated;

        public ContractorUpdatedMarker(UIUpdatedMarker updatedMarker)
        {
            this.updatedMarker = updatedMarker;
        }

        public void SetUpdated()
        {
            updatedMarker.SetNeedToUpdate();
            updated = true;
        }

        public void SetNotUpdated()
        {
            updated = false;
        }

        public bool IsUpdated()
        {
            return updated;
        }
    }
}
