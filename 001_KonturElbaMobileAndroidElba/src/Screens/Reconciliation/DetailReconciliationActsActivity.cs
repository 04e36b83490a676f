/*
 * Detail screen for one reconciliation act. It shows the state, sum, period and creation date, a
 * tappable preview of the first page, a share button and a delete button, all bound to
 * DetailReconciliationActViewModel. OnActivityCreate must run before Bind: it finds the views and
 * prepares the image switcher, the tinted progress bar and its fade-out animation. Bind then feeds
 * preview streams into Previews, loader state into PreviewLoader, and the act's sum type into
 * SumType, which colours the share button and the title block. Pressing back can show a one-time
 * toast, controlled by a flag on the injected ReconciliationParamsProvider.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using System;
using System.IO;
using Java.Lang;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Reconciliation
{
    [NavigationBarWhite]
    [Activity(ConfigurationChanges = Constants.ConfigurationChangesList, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class DetailReconciliationActsActivity : BaseElbaActivity<DetailReconciliationActViewModel>
    {
        ProgressBar progressBar;
        FloatingActionButton shareFAB;
        SpecialTextView stateTextViewLabeledTextView;
        SpecialTextView sumTextView;
        LabeledTextView datePeriodLabeledTextView;
        LabeledTextView dateCreationLabeledTextView;
        Button deleteButton;

        /// <summary>
        /// Filled in by the SimpleContainer injection. OnBackPressed reads and clears its
        /// NeedShowNotificationOnList flag.
        /// </summary>
        [Inject] ReconciliationParamsProvider reconciliationParamsProvider;
        ContractorReconciliationInitialSumType? sumType;
        /// <summary>
        /// Holds the last streams given to the Previews setter. Only the first one is ever decoded.
        /// </summary>
        Stream[] previews;

        ImageSwitcher docPreviewImageSwitcher;
        Animation fadeOutProgressBarAnimation;

        View titleBackgroundBlock;
        protected override int GetLayoutId()
        {
            return Resource.Layout.DetailReconciliationActivity;
        }

        public override void OnBackPressed()
        {
            if (reconciliationParamsProvider.NeedShowNotificationOnList)
            {
                // The flag is cleared before the toast is shown, so the toast appears at most once
                // even if showing it throws.
                reconciliationParamsProvider.NeedShowNotificationOnList = false;
                // Any failure while showing the toast is swallowed so that back navigation still
                // happens.
                try
                {
                    UIHelpersAndroid.ShowToast(this, "Акт сверки живёт на странице контрагента");
                }
                catch (System.Exception)
                {
                }
            }

            base.OnBackPressed();
        }

        protected override void OnActivityCreate()
        {
            SupportActionBar.SetDisplayShowCustomEnabled(true);

            ShowBackArrow(true);
            progressBar = FindViewById<ProgressBar>(Resource.Id.loader);
            shareFAB = FindViewById<FloatingActionButton>(Resource.Id.shareFAB);
            stateTextViewLabeledTextView = FindViewById<SpecialTextView>(Resource.Id.stateTextView);
            sumTextView = FindViewById<SpecialTextView>(Resource.Id.sumTextView);
            datePeriodLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.reconciliationDatePeriod);
            dateCreationLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.reconciliationDateCreation);
            deleteButton = FindViewById<Button>(Resource.Id.deleteButton);
            docPreviewImageSwitcher = FindViewById<ImageSwitcher>(Resource.Id.docPreviewImageSwitcher);
            docPreviewImageSwitcher.SetFactory(new DetailDocumentActivity.ImageViewFactory(this));
            progressBar = FindViewById<ProgressBar>(Resource.Id.loader);
            // SrcIn replaces the spinner's colour with the primary colour and keeps its alpha.
            progressBar.IndeterminateDrawable.SetColorFilter(
                this.GetColorObjectCrossplatform(Resource.Color.elba_primary),
                PorterDuff.Mode.SrcIn);
            fadeOutProgressBarAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.fadeout);
            // The fade-out only changes how the bar looks. The listener sets it to Gone once the
            // animation ends.
            fadeOutProgressBarAnimation.SetAnimationListener(new SimpleAnimationListener(() => progressBar.Visibility = ViewStates.Gone));
            // A placeholder image stays visible until the Previews setter gets a non-empty array.
            docPreviewImageSwitcher.SetImageResource(Resource.Drawable.previewstub);
            titleBackgroundBlock = this.FindViewById(Resource.Id.titleBackgroundBlock);
        }

        public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            // Fade transitions are set only when the preview has not been loaded before. When it
            // has, the image is swapped without animation.
            if (!Model.PreviewAlreadyLoaded)
            {
                docPreviewImageSwitcher.SetInAnimation(this, Resource.Animation.fadein);
                docPreviewImageSwitcher.SetOutAnimation(this, Resource.Animation.fadeout);
            }

            binder.Bind(() => stateTextViewLabeledTextView.Text, () => Model.LastReconciliationActStateTextView);
            binder.Bind(() => sumTextView.Text, () => Model.Sum);
            binder.Bind(() => sumTextView.Visibility, () => Model.ShowSum.ToVisible());
            binder.Bind(() => datePeriodLabeledTextView.Text, () => Model.LastReconciliationDateText);
            binder.Bind(() => dateCreationLabeledTextView.Text, () => Model.CreatedDate);
            binder.BindAction(deleteButton.OnClick(), () => Model.Delete());
            binder.BindAction(shareFAB.OnClick(), () => Model.Share());

            binder.Bind(() => Previews, () => Model.Previews);
            // The loader is shown while the model reports that the preview is not loaded.
            binder.Bind(() => PreviewLoader, () => Model.PreviewLoaded == false);

            binder.BindAction(docPreviewImageSwitcher.OnClick(), () => Model.GoToPreview());

            binder.Bind(() => SumType, () => Model.ContractorReconciliationInitialSumType);
        }

        ContractorReconciliationInitialSumType? SumType
        {
            get => sumType;
            set
            {
                sumType = value;
                // Both colours come from the helper for the current sum type, including null.
                shareFAB.ChangeFabColor(DetailDocumentActivityColorHelper.GetReconciliationStatusButtonColor(value));
                titleBackgroundBlock.SetBackgroundColor(DetailDocumentActivityColorHelper.
                    GetReconciliationStatusBackgroundColor(value));
            }
        }

        bool PreviewLoader
        {
            get => progressBar.Visibility == ViewStates.Visible;
            // Handles four cases in order. Hide before the real data has loaded: hide at once.
            // Preview loaded before: show or hide at once. Show: make visible. Otherwise, hide
            // after a fresh load by starting the fade-out, whose listener then sets Gone.
            set
            {
                if (!value && !Model.ReallyDataLoaded)
                {
                    progressBar.Visibility = ViewStates.Gone;
                    return;
                }

                if (Model.PreviewAlreadyLoaded)
                {
                    progressBar.Visibility = value.ToVisible();
                    return;
                }

                if (value)
                {
                    progressBar.Visibility = ViewStates.Visible;
                    return;
                }

                progressBar.StartAnimation(fadeOutProgressBarAnimation);
            }
        }

        Stream[] Previews
        {
            get => previews;
            set
            {
                previews = value;
                // A null or empty array is stored but leaves the current image, for example the
                // placeholder, as it is.
                if (value == null || !value.Any())
                {
                    return;
                }

                // The first page is scaled to 1030 px wide, then 15 px is cut from each side.
                // Example: a 2060×2912 page becomes 1030×1456, and the crop starts at x=15, is
                // 1000 px wide and min(700, 1456) = 700 px tall, which is the top of the page.
                int sidePadding = 30;
                int imageWidth = 1000 + sidePadding;
                var decodedImage = BitmapFactory.DecodeStream(value[0]);
                // Integer arithmetic, so the height keeps the aspect ratio but is truncated.
                int scaledHeight = imageWidth * decodedImage.Height / decodedImage.Width;
                Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(decodedImage, imageWidth, scaledHeight, true);

                docPreviewImageSwitcher?.
                    SetImageDrawable(new BitmapDrawable(Bitmap.CreateBitmap(
                        scaledBitmap,
                        sidePadding / 2, 
                        0, 
                        imageWidth - sidePadding, 
                        System.Math.Min(700, scaledHeight))));
            }
        }
    }
}
