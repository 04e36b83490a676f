/*
 * Keeps a local flag of whether KdrLine data was marked updated, alongside a shared
 * UIUpdatedMarker.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineUpdatedMarker
    {
        public KdrLineUpdatedMarker(UIUpdatedMarker updatedMarker)
        {
            this.updatedMarker = updatedMarker;
        }

        /// <summary>
        /// Besides raising the local flag, this signals the shared UI marker; only SetNotUpdated
        /// clears the flag again.
        /// </summary>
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

        private readonly UIUpdatedMarker updatedMarker;
        private bool updated;
    }
}
