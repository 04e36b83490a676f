/*
 * Shows a document in a pager with a share menu item whose visibility follows Model.CanShare. The
 * menu may be created before or after binding. The showShareMenu property writes through to the
 * item only when it exists. OnCreateOptionsMenu applies CanShare itself once a document is loaded.
 * Tapping share raises OnShareClick, which the binder routes to Model.ShareDocument.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DocumentPreviewActivity : AbstractImagesPagingActivity<DocumentPreviewViewModel>
    {
        event Action OnShareClick;

        IMenuItem shareMenu;

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            // Hides the item before binding; if the menu is not created yet, the setter does
            // nothing.
            showShareMenu = false;
            binder.Bind(() => showShareMenu, () => Model.CanShare);
            binder.BindAction(action => OnShareClick += action, () => Model.ShareDocument());
        }

        bool showShareMenu
        {
            // Before the menu exists the getter reports true, so the item counts as visible until
            // it can be read.
            get => shareMenu == null || shareMenu.IsVisible;
            set => shareMenu?.SetVisible(value);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.item_share)
            {
                OnShareClick?.Invoke();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.share_only, menu);
            shareMenu = menu.FindItem(Resource.Id.item_share);
            // With no document loaded yet, the item keeps the visibility set by the menu resource.
            if (Model.Document != null)
                shareMenu.SetVisible(Model.CanShare);
            return true;
        }
    }
}
