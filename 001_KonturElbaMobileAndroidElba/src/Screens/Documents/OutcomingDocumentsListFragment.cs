/*
 * Outgoing-documents list page that also accepts a filter from outside. SetFilter replaces the
 * filter data on the model's document view builder and flags the DocumentUpdatedMarker it was
 * built with.
 */
using Android.Support.V7.App;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    public class OutcomingDocumentsListFragment : DocumentsListFragment<OutcomingDocumentsListViewModel>
    {
        private readonly DocumentUpdatedMarker documentUpdatedMarker;

        public OutcomingDocumentsListFragment(
            ViewContext viewContext, 
            AppCompatActivity supportActivity, 
            DocumentUpdatedMarker documentUpdatedMarker) 
            : base(viewContext, supportActivity)
        {
            this.documentUpdatedMarker = documentUpdatedMarker;
        }

        public void SetFilter(DocumentListFilterData filterData)
        {
            Model.DocumentViewBuilder.FilterData = filterData;
            // Flagged only after the new filter is stored, so whatever reads the marker finds that
            // filter already in place.
            documentUpdatedMarker.SetUpdated();
        }
    }
}
