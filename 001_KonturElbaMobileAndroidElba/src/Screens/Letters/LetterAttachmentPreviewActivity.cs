/*
 * Shows a paged image preview of a letter attachment, with a share item in the toolbar menu. Bind
 * adds to the base bindings: it ties the share item's visibility to Model.CanShare and routes taps
 * on that item through OnShareClick to Model.ShareAttachment. Until OnCreateOptionsMenu has
 * created the item, ShowShareMenu reads as visible and ignores writes, so OnCreateOptionsMenu
 * applies CanShare itself.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.Letters;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters
{
    [Activity(ConfigurationChanges = Constants.ConfigurationChangesList, WindowSoftInputMode =SoftInput.AdjustResize)]    
    public class LetterAttachmentPreviewActivity : AbstractImagesPagingActivity<LetterAttachmentPreviewViewModel>
    {
        /// <summary>
        /// Null until OnCreateOptionsMenu runs; ShowShareMenu checks for this.
        /// </summary>
        IMenuItem shareMenu;
        event Action OnShareClick;

        public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            base.Bind(binder);
            binder.Bind(() => ShowShareMenu, () => Model.CanShare);
            // Each call to the subscriber adds another handler to OnShareClick.
            binder.BindAction(action => OnShareClick += action, () => Model.ShareAttachment());
        }

        bool ShowShareMenu
        {
            get { return shareMenu == null || shareMenu.IsVisible; }
            set { shareMenu?.SetVisible(value); }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.sharedButton)
            {
                // If nothing has subscribed yet, the tap is still reported as handled.
                OnShareClick?.Invoke();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.shared_menu, menu);
            shareMenu = menu.FindItem(Resource.Id.sharedButton);
            shareMenu.SetVisible(Model.CanShare);
            return true;
        }
    }
}
