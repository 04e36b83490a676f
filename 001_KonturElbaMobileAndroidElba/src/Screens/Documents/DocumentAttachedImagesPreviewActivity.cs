/*
 * Pages through a document's attached images and lets the user delete the one on screen. The
 * delete menu item raises OnDeleteClick with the current page index. The binder, wired in Bind,
 * forwards that index to Model.DeleteImage. If Bind has not subscribed a handler yet, the tap does
 * nothing but is still reported as handled.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DocumentAttachedImagesPreviewActivity : AbstractImagesPagingActivity<DocumentAttachedImagesPreviewViewModel>
    {
        event Action<int> OnDeleteClick;

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            // The event is the only link from the menu to the model. Nothing else subscribes to
            // it, so removing this binding disables deletion.
            binder.BindAction<int>(action => OnDeleteClick += action, index => Model.DeleteImage(index));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.item_delete)
            {
                // CurrentPage is passed as the image index, so the pager's page order has to match
                // the model's image order.
                OnDeleteClick?.Invoke(CurrentPage);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.delete_only, menu);
            return true;
        }
    }
}
