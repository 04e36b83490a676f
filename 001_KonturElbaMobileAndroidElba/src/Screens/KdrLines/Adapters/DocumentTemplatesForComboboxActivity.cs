/*
 * Opens the document template picker as a fullscreen combobox with its own layout, no search box,
 * and sticky headers that group templates by type. GetAdapter builds the adapter and a
 * StickyHeaderItemDecorator over it, then attaches that decorator to the recycler view. This means
 * recyclerView must already exist when the base class asks for the adapter.
 */
using Android.App;
using Android.Content.PM;
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class DocumentTemplatesForComboboxActivity
        : BaseFullscreenComboboxActivity<DocumentTemplate>
    {
        private DocumentTemplateFullscreenAdapter adapter;
        /// <summary>
        /// The decorator now attached to the recycler view, or null before the first GetAdapter
        /// call. It lets a new decorator replace the old one instead of being stacked on top of it.
        /// </summary>
        private StickyHeaderItemDecorator currentRecyclerHeaderDecorator;
        private StickyHeaderItemDecorator stickyHeaderItemDecorator;


        protected override bool showSearch => false;


        protected override int GetLayoutId()
        {
            return Resource.Layout.combobox_document_templates_fullscreen_list_view_screen_layout;
        }

        protected override BaseFullscreenComboboxListAdapter<DocumentTemplate> GetAdapter()
        {
            adapter = new DocumentTemplateFullscreenAdapter(LayoutInflater, Model.Items);
            stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapter);
            SetRecyclerHeaderDecorator(stickyHeaderItemDecorator);

            return adapter;
        }

        /// <summary>
        /// Keeps exactly one decorator attached. The first call adds the decorator. A call with a
        /// different decorator removes the old one and then adds the new one. A call with the same
        /// decorator changes nothing. Without the removal, each new adapter would leave the
        /// previous decorator attached alongside its own.
        /// </summary>
        private void SetRecyclerHeaderDecorator(StickyHeaderItemDecorator decorator)
        {
            if (currentRecyclerHeaderDecorator == null)
            {
                recyclerView.AddItemDecoration(decorator);
                currentRecyclerHeaderDecorator = decorator;
            }
            else if (currentRecyclerHeaderDecorator != decorator)
            {
                recyclerView.RemoveItemDecoration(currentRecyclerHeaderDecorator);
                recyclerView.AddItemDecoration(decorator);
                currentRecyclerHeaderDecorator = decorator;
            }
        }
    }
}
