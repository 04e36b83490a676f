/*
 * Shows a paged image preview of a reconciliation act, with a share item in the toolbar menu.
 * Share taps go through OnShareClick to Model.ShareDocument, and the item's visibility is bound to
 * Model.CanShare. Before the binding runs, Bind tries to hide the item, but that has no effect
 * until OnCreateOptionsMenu has created it. When the menu is created, CanShare is applied only if
 * Model.ReconciliationAct is set.
 */
using Android.App;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using System;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Reconciliation
{
    [Activity(ConfigurationChanges = Constants.ConfigurationChangesList, WindowSoftInputMode =SoftInput.AdjustResize)]
    public class ReconciliationPreviewViewModelActivity : AbstractImagesPagingActivity<ReconciliationPreviewViewModel>
    {
        IMenuItem shareMenu;
        event Action OnShareClick;

        public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            base.Bind(binder);
            // Hides the item only if the menu already exists; before that, the setter drops the
            // value.
            showShareMenu = false;
            binder.Bind(() => showShareMenu, () => Model.CanShare);
            binder.BindAction(action => OnShareClick += action, () => Model.ShareDocument());
        }

        bool showShareMenu
        {
            get { return shareMenu == null || shareMenu.IsVisible; }
            set { shareMenu?.SetVisible(value); }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.sharedButton)
            {
                OnShareClick?.Invoke();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.shared_menu, menu);
            shareMenu = menu.FindItem(Resource.Id.sharedButton);
            // With no act loaded, the item keeps the visibility set in the menu resource until the
            // binding writes CanShare.
            if (Model.ReconciliationAct != null)
            {
                shareMenu.SetVisible(Model.CanShare);
            }
           
            return true;
        }
    }
}
