/*
 * Offers two ways to create a document: choose files to recognize, or fill the document in by
 * hand. OnActivityCreate looks up the two buttons from the DocumentRecognitionOffer layout. Bind
 * then forwards each button's click to its own DocumentRecognitionOfferViewModel method. The
 * screen has no state of its own beyond those two button references.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DocumentsRecognition
{
    [InnerPageStyle(null)]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DocumentRecognitionOfferActivity : BaseElbaActivity<DocumentRecognitionOfferViewModel>
    {
        private Button SelectFilesButton;
        private Button ManualCreatingButton;

        protected override int GetLayoutId()
        {
            return Resource.Layout.DocumentRecognitionOffer;
        }
        
        protected override void OnActivityCreate()
        {
            SelectFilesButton = FindViewById<Button>(Resource.Id.SelectFilesButton);
            ManualCreatingButton = FindViewById<Button>(Resource.Id.manualCreating);
        }
        
        /// <summary>
        /// Each click only calls a model method and passes on its result; the activity itself
        /// decides nothing about where the user goes next.
        /// </summary>
        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(SelectFilesButton.OnClick(), () => Model.SelectFilesForDocument());
            binder.BindAction(ManualCreatingButton.OnClick(), () => Model.CreateDocumentManually());
        }
    }
}
