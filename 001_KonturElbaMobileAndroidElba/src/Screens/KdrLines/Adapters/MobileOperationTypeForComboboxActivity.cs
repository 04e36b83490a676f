/*
 * Lets the user pick an operation type from a fullscreen list with its own layout and search
 * hidden. When the items span more than one operation type group, a sticky header decoration is
 * attached to the list so group headers stay visible while scrolling. The decoration is kept in a
 * field so a later adapter build swaps it instead of stacking another.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MobileOperationTypeForComboboxActivity : BaseFullscreenComboboxActivity<MobileOperationType>
    {
        private MobileOperationTypeFullscreenAdapter adapter;
        /// <summary>
        /// The decoration currently attached to recyclerView; null until the first one is added.
        /// </summary>
        StickyHeaderItemDecorator currentRecyclerHeaderDecorator;
        private StickyHeaderItemDecorator stickyHeaderItemDecorator;

        protected override bool showSearch => false;
        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_mobile_operation_type_combobox;
        }

        protected override BaseFullscreenComboboxListAdapter<MobileOperationType> GetAdapter()
        {
            // True when the items span at least two groups. Example: groups A, A, B give two
            // distinct values, so headers are shown; all items in A give one, so no decoration is
            // added.
            var hasCending = Model.Items.Select(x => x.Data.GroupOfOperationType).Distinct().Count() > 1;
            
            // The adapter gets the same flag so it can lay rows out with or without group headers.
            adapter = new MobileOperationTypeFullscreenAdapter(LayoutInflater, Model.Items, hasCending);
            // Built on every call, so each new adapter has its own decoration instance.
            stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapter);

            if (hasCending)
            {
                SetRecyclerHeaderDecorator(stickyHeaderItemDecorator);
            }

            return adapter;
        }

        /// <summary>
        /// Adds the decoration when none is attached, swaps it when a different one is attached,
        /// and does nothing for the same instance, so the list never carries two header
        /// decorations.
        /// </summary>
        private void SetRecyclerHeaderDecorator(StickyHeaderItemDecorator decorator)
        {
            if (currentRecyclerHeaderDecorator == null)
            {
                recyclerView.AddItemDecoration(decorator);
                currentRecyclerHeaderDecorator = decorator;
            }
            else
            {
                if (currentRecyclerHeaderDecorator != decorator)
                {
                    recyclerView.RemoveItemDecoration(currentRecyclerHeaderDecorator);
                    recyclerView.AddItemDecoration(decorator);
                    currentRecyclerHeaderDecorator = decorator;
                }
            }
        }
    }
}
