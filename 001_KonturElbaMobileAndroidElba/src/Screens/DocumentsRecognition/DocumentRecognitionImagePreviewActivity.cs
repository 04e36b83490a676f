/*
 * Full-screen image pager for recognition files. It extends AbstractImagesPagingActivity with a
 * delete menu item that reaches the model's Delete through the OnDeleteClick event.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Java.Lang;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DocumentsRecognition
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DocumentRecognitionImagePreviewActivity : AbstractImagesPagingActivity<DocumentRecognitionImagePreviewViewModel>
    {
        private event Action OnDeleteClick;

        public override void Bind(ModelBinder binder)
        {
            // The base bindings are set up first, and the delete action is then added on top of
            // them.
            base.Bind(binder);
            
            binder.BindAction(action => OnDeleteClick += action, () => Model.Delete());
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.delete)
            {
                OnDeleteClick?.Invoke();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.DocumentRecognitionImagePreview, menu);
            // Visibility comes from Model.CanDelete once, when the menu is built. Returning true
            // shows the menu without calling the base method.
            menu.FindItem(Resource.Id.delete).SetVisible(Model.CanDelete);
            return true;
        }
    }
}
