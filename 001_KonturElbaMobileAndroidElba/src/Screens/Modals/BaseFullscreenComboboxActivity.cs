/*
 * Shows a full-screen, selectable list of combobox items in a RecyclerView, with an optional
 * search field in the toolbar. Subclasses supply the list adapter and decide whether search is
 * offered. One lazily created adapter instance serves the list, the click binding and the search
 * callbacks. A tapped item goes to Model.SelectItem. Each change to the query text filters through
 * Adapter.Search, and closing the search field passes null instead.
 */
using Android.Graphics;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Modals
{
    public abstract class BaseFullscreenComboboxActivity<TData> : BaseElbaActivity<ComboboxViewModel<TData>>, IBaseFullscreenComboboxActivity<TData>, SearchView.IOnQueryTextListener, MenuItemCompat.IOnActionExpandListener
    {
        protected RecyclerView recyclerView;
        private SearchView searchView;
        /// <summary>
        /// Guards the lazy creation in Adapter so that concurrent first reads cannot each call
        /// GetAdapter and end up with different instances.
        /// </summary>
        private readonly object adapterLockObject = new object();
        private BaseFullscreenComboboxListAdapter<TData> adapter;
        
        [Inject]
        private ILog log;

        /// <summary>
        /// When false, the search menu item is hidden, but its listeners are still attached in
        /// OnCreateOptionsMenu.
        /// </summary>
        protected abstract bool showSearch { get; }
        /// <summary>
        /// Called only from the Adapter getter, and again on each read for as long as it keeps
        /// returning null.
        /// </summary>
        protected abstract BaseFullscreenComboboxListAdapter<TData> GetAdapter();

        private BaseFullscreenComboboxListAdapter<TData> Adapter
        {
            get
            {
                lock (adapterLockObject)
                {
                    return adapter ?? (adapter = GetAdapter());
                }
            }
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_bottom_modal_combobox;
        }

        public override void Bind(ModelBinder binder)
        {
            // The title is copied once from the model at bind time.
            Title = Model.Title;

            var layoutManager = new BaseLinearLayoutManager(this, false, log);
            recyclerView.SetLayoutManager(layoutManager);
            // The recyclerView field must already be set by OnActivityCreate, otherwise this
            // throws.
            recyclerView.SetAdapter(Adapter);
            
            // Subscribes to the adapter's OnClick event and forwards each clicked wrapped item to
            // the model's selection.
            binder.BindAction<ComboboxDataWrap<TData>>(
                action => Adapter.OnClick += action, 
                item => Model.SelectItem(item)
            );
        }

        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.listViewMain);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.density_combobox_fullscreen, menu);
            
            var searchViewItem = menu.FindItem(Resource.Id.menu_search);
            var confirmActionItem = menu.FindItem(Resource.Id.menu_done_action);
            var cancelIconButton = menu.FindItem(Resource.Id.menu_close);
                
            // The done and close items from the shared menu resource are hidden, so only the
            // search item can remain visible.
            confirmActionItem.SetVisible(false);
            cancelIconButton.SetVisible(false);
                
            // The explicit cast throws if the menu item's action view is not a SearchView.
            searchView = (SearchView) searchViewItem.ActionView;
            searchView.SetOnQueryTextListener(this);
            // Routes expand and collapse of the search item back to OnMenuItemActionExpand and
            // OnMenuItemActionCollapse below.
            MenuItemCompat.SetOnActionExpandListener(searchViewItem, this);

            if (!showSearch)
            {
                searchViewItem.SetVisible(false);
            }
            
            return true;
        }

        public override bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.menu_search)
            {
                // Returning true lets other items collapse without touching the list.
                return true;
            }

            // When the search field closes, the adapter is searched with null instead of the last
            // typed text.
            Adapter.Search(null);

            return true;
        }

        public override bool OnMenuItemActionExpand(IMenuItem item)
        {
            return true;
        }

        public override bool OnQueryTextSubmit(string query)
        {
            // Returning false leaves submit to the SearchView's default handling, because
            // filtering already happens on every text change.
            return false;
        }

        public override bool OnQueryTextChange(string newText)
        {
            Adapter.Search(newText);
            
            return false;
        }
    }
}
