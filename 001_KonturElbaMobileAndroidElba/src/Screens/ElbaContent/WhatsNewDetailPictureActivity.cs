/*
 * Detail screen for a what's-new entry that shows a picture from the app's assets and an optional
 * subtitle. OnActivityCreate looks up the two views, and Bind then links them to the view model.
 * The ImageFile path flows into the ImageSource property, whose setter decodes the asset and puts
 * it into the image view. The subtitle is hidden when it is empty.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    [NavigationBarWhite]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class WhatsNewDetailPictureActivity : WhatsNewDetailBaseActivity<WhatsNewDetailPictureViewModel>
    {
        private ImageView imageView;
        private SpecialTextView subtitleTextView;

        protected override void OnActivityCreate()
        {
            base.OnActivityCreate();
            imageView = FindViewById<ImageView>(Resource.Id.image);
            subtitleTextView = FindViewById<SpecialTextView>(Resource.Id.subtitle);
        }

        private string imageSource;

        public string ImageSource
        {
            get { return imageSource; }
            // Opens the value as an asset path and decodes it into a drawable. An empty or null
            // value only updates the stored field and leaves the image view as it is. The setter
            // uses imageView, so it must not run before OnActivityCreate has assigned it.
            set
            {
                imageSource = value;
                if (value.IsFilled())
                {
                    var image = Android.Graphics.Drawables.Drawable.CreateFromStream(Assets.Open(value), null);
                    imageView.SetImageDrawable(image);
                }
            }
        }

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            binder.Bind(() => ImageSource, () => Model.ImageFile);
            binder.Bind(() => subtitleTextView.Text, () => Model.Subtitle);
            binder.Bind(() => subtitleTextView.Visibility, () => Model.Subtitle.IsFilled().ToVisible());
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.x_whats_new_picture;
        }
    }
}
