/*
 * Shows one document's details. OnActivityCreate looks up the layout's views, and Bind ties each
 * view property to a DetailDocumentViewModel value and each click to a model command. Some bound
 * targets are private properties whose setters do extra work: the document type picks a
 * placeholder preview, the status recolours the header, share button and status text, and the
 * preview streams are decoded, scaled and cropped into the image switcher. Bind creates a
 * cancellation token source that it hands to the model, and OnDestroy cancels it. The edit menu
 * item raises OnEditClick, and Bind attaches the model's edit navigation to that event.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Android.Support.Design.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle(null)]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DetailDocumentActivity : BaseElbaActivity<DetailDocumentViewModel>
    {
        /// <summary>
        /// Used only by OnDestroy to record a failure while cancelling; the null-conditional call
        /// there skips logging if this field is unset.
        /// </summary>
        [Inject]
        private ILog log;

        /// <summary>
        /// Shows the no-network alert from OnResume when the model asks for it.
        /// </summary>
        [Inject]
        private IDialogs dialogs;

        /// <summary>
        /// Starts with an empty handler, so OnOptionsItemSelected can invoke it without a null
        /// check; Bind adds the model's document-edit navigation to it.
        /// </summary>
        public event Action OnEditClick = () => { };

        private Button deleteButton;
        private LabeledArrowButton statusLabeledArrowButton;
        private Button createBaseOnButton;
        private FloatingActionButton shareFAB;
        private LabeledTextView invoiceOperationTypeLabel;
        private LabeledTextView invoiceSellerNumberLabel;
        private LabeledTextView invoiceLabel;
        private LabeledTextView writeOffTypeTitleLabel;
        private LabeledTextView acceptanceTypeTitleLabel;
        private LabeledTextView employeeTitleLabel;
        private LabeledArrowButton sumMoneyLabeledArrowButton;
        private LabeledArrowButton principalLabeledArrowButton;
        private LabeledArrowButton fromContactorLabeledArrowButton;
        private LabeledArrowButton contractorLabeledArrowButton;
        private LabeledArrowButton consigneeLabeledArrowButton;
        private LabeledTextView commentLabel;
        private MoneyLabeledTextView noMoneyLabel;
        private View itemsBlock;
        private QuasiList itemQuasiList;

        private ImageSwitcher docPreviewImageSwitcher;
        private View createBaseOnButtonBlock;
        private View buttonBlockTopDivider;
        private TextView titleTextView;
        private TextView dateTextView;
        private View sumPlaceholderView;
        private LabeledTextView simplifiedDocumentStatusTitleLabel;
        private LabeledTextView stateContractIdentifierTitleLabel;
        /// <summary>
        /// Backing field of documentStatus; the property setter, not this field, applies the status
        /// colours.
        /// </summary>
        private MobileDocumentStatus? _documentStatus;
        private View titleBackgroundBlock;
        /// <summary>
        /// Backing field of DocumentType, also read by the Previews setter to choose the crop
        /// margin; a null type gets the 100-pixel margin.
        /// </summary>
        private MobileDocumentType? documentType;
        private ProgressBar progressBar;
        private Animation fadeOutProgressBarAnimation;
        private QuasiList customPlaceholdersQuasiList;
        /// <summary>
        /// Created in Bind and shared with the model through Model.CancellationToken; OnDestroy
        /// cancels it so the model's token reports cancellation.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private LabeledTextView deadlineLabeledTextView;
        private View createPlannedPaymentBaseOnButtonBlock;
        private Button createPlannedPaymentBaseOnButton;

        private LabeledTextView diadocStatusTopLabeledTextView;
        private LabeledTextView diadocStatusBottomLabeledTextView;
        
        /// <summary>
        /// U+2009 thin space, placed around the slash and before the rouble sign in
        /// GetRelatedMoneyAndSum.
        /// </summary>
        private string UTFThinsp => "\u2009";

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_detail_document;
        }

        /// <summary>
        /// Bind dereferences every field assigned here, so these lookups must run before binding,
        /// and each id must exist in activity_detail_document.
        /// </summary>
        protected override void OnActivityCreate()
        {
            //контролы для данных
            sumMoneyLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.sumMoney);
            noMoneyLabel = FindViewById<MoneyLabeledTextView>(Resource.Id.noMoney);
            deadlineLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.deadline);
            invoiceOperationTypeLabel = FindViewById<LabeledTextView>(Resource.Id.invoiceOperationType);
            invoiceSellerNumberLabel = FindViewById<LabeledTextView>(Resource.Id.invoiceSellerNumber);
            invoiceLabel = FindViewById<LabeledTextView>(Resource.Id.invoice);
            simplifiedDocumentStatusTitleLabel = FindViewById<LabeledTextView>(Resource.Id.simplifiedDocumentStatusTitle);
            stateContractIdentifierTitleLabel = FindViewById<LabeledTextView>(Resource.Id.stateContractIdentifierTitle);
            writeOffTypeTitleLabel = FindViewById<LabeledTextView>(Resource.Id.writeOffTypeTitle);
            acceptanceTypeTitleLabel = FindViewById<LabeledTextView>(Resource.Id.acceptanceTypeTitle);
            employeeTitleLabel = FindViewById<LabeledTextView>(Resource.Id.employeeTitle);
            principalLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.operationSumOfGroupItem);
            fromContactorLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.fromContractor);
            contractorLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.contractor);
            consigneeLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.consignee);
            commentLabel = FindViewById<LabeledTextView>(Resource.Id.comment);
            titleTextView = FindViewById<TextView>(Resource.Id.title);
            dateTextView = FindViewById<TextView>(Resource.Id.date);
            createBaseOnButtonBlock = FindViewById(Resource.Id.createBaseOnButtonBlock);
            buttonBlockTopDivider = FindViewById(Resource.Id.buttonBlockTopDivider);
            titleBackgroundBlock = FindViewById(Resource.Id.titleBackgroundBlock);
            sumPlaceholderView = FindViewById(Resource.Id.sumPlaceholder);
            diadocStatusTopLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.diadocStatusTop);
            diadocStatusBottomLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.diadocStatusBottom);

            itemQuasiList = FindViewById<QuasiList>(Resource.Id.itemQuasiList);
            // The item list and the custom placeholder list each get their own adapter, built from
            // this activity's LayoutInflater, before Bind assigns their Items.
            itemQuasiList.Adapter = new DocumentFactureQuasiListAdapter(LayoutInflater);
            customPlaceholdersQuasiList = FindViewById<QuasiList>(Resource.Id.customPlaceholdersQuasiList);
            customPlaceholdersQuasiList.Adapter = new CustomPlaceholdersQuasiListAdapter(LayoutInflater);
            itemsBlock = FindViewById(Resource.Id.itemsBlock);

            //контролы операций
            deleteButton = FindViewById<Button>(Resource.Id.deleteButton);
            statusLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.statusButton);
            createBaseOnButton = FindViewById<Button>(Resource.Id.createBaseOnButton);
            shareFAB = FindViewById<FloatingActionButton>(Resource.Id.shareFAB);

            //превью документа (изображения, pdf)
            docPreviewImageSwitcher = FindViewById<ImageSwitcher>(Resource.Id.docPreviewImageSwitcher);
            // The switcher builds its child image views through this factory, so each child gets
            // the fit-to-width layout defined in ImageViewFactory.
            docPreviewImageSwitcher.SetFactory(new ImageViewFactory(this));
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            // Tints the spinner's indeterminate drawable with core_blue; SrcIn keeps the
            // drawable's shape and replaces its colour.
            progressBar.IndeterminateDrawable.SetColorFilter(UIHelpersAndroid.GetColorObjectCrossplatform(this, Resource.Color.core_blue), PorterDuff.Mode.SrcIn);
            fadeOutProgressBarAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.fade_out);
            // When the fade-out ends, the bar is set to Gone. After the PreviewLoader setter
            // starts the fade, the bar ends hidden and takes no layout space.
            fadeOutProgressBarAnimation.SetAnimationListener(new SimpleAnimationListener(() =>
            {
                progressBar.Visibility = ViewStates.Gone;
            }));
            createPlannedPaymentBaseOnButtonBlock = FindViewById(Resource.Id.createPlannedPaymentBaseOnButtonBlock);
            createPlannedPaymentBaseOnButton = FindViewById<Button>(Resource.Id.createPlannedPaymentBaseOnButton);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Comparing with true treats a null Model the same as false, so no alert is shown
            // before a model exists.
            if (Model?.ShowNoNetworkAlert == true)
            {
                dialogs.ShowNoNetworkAlert();
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Any exception from reading the token or cancelling is caught and logged as a
            // warning, so teardown continues after base.OnDestroy.
            try
            {
                if (cancellationTokenSource.Token.CanBeCanceled)
                {
                    cancellationTokenSource.Cancel();
                }
            }
            catch (Exception e)
            {
                log?.Warning("DetailDocumentActivity -> OnDestroy exception", e);
            }
        }

        /// <summary>
        /// Reports whether the spinner is visible. Bind passes true while Model.PreviewLoaded is
        /// false, that is, while the preview is still loading.
        /// </summary>
        private bool PreviewLoader
        {
            get => progressBar.Visibility == ViewStates.Visible;
            set
            {
                // Example: when loading ends (false) but ReallyDataLoaded is still false, the bar
                // hides at once. If PreviewAlreadyLoaded is set, the bar toggles directly with no
                // animation. Otherwise true shows the bar, and false plays the fade-out, whose
                // listener then sets Gone.
                if (value == false && Model.ReallyDataLoaded == false)
                    progressBar.Visibility = ViewStates.Gone;
                else if (Model.PreviewAlreadyLoaded)
                    progressBar.Visibility = value.ToVisible();
                else if (value)
                    progressBar.Visibility = ViewStates.Visible;
                else
                    progressBar.StartAnimation(fadeOutProgressBarAnimation);
            }
        }

        public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            // A new source is made on each Bind, and its token reaches the model before any
            // binding is registered.
            cancellationTokenSource = new CancellationTokenSource();
            Model.CancellationToken = cancellationTokenSource.Token;
            
            // Clears the toolbar title and subtitle; titleTextView and dateTextView show the
            // document's title and date instead.
            Title = string.Empty;
            Subtitle = string.Empty;

            binder.Bind(() => docPreviewImageSwitcher.Visibility, () => Model.ShowPreview.ToVisible());
            
            //данные
            binder.Bind(() => titleTextView.Text, () => Model.Title);
            binder.Bind(() => dateTextView.Text, () => Model.Date);
            // Adds the model's edit navigation to OnEditClick, which the edit menu item raises.
            binder.BindAction(action => OnEditClick += action, () => Model.GoToDocumentEdit());
            // The create-based-on block and the divider above the button block share one flag, so
            // they appear and disappear together.
            binder.Bind(() => createBaseOnButtonBlock.Visibility, () => Model.ShowCreateBaseOnButton.ToVisible());
            binder.Bind(() => buttonBlockTopDivider.Visibility, () => Model.ShowCreateBaseOnButton.ToVisible());
            binder.Bind(() => acceptanceTypeTitleLabel.Text, () => Model.DocumentData.Data.Document.AcceptanceTypeTitle.Capitalize());
            // The acceptance type row is shown only for Acceptance documents; most other rows use
            // show flags computed by the model.
            binder.Bind(() => acceptanceTypeTitleLabel.Visibility, () => (Model.DocumentData.Data.Document.Type == MobileDocumentType.Acceptance).ToVisible());
            binder.Bind(() => employeeTitleLabel.Text, () => Model.DocumentData.Data.Document.Employee);
            binder.Bind(() => invoiceLabel.Text, () => Model.DocumentData.InvoiceDocumentText);
            binder.Bind(() => invoiceLabel.Visibility, () => Model.DocumentData.ShowInvoiceDocument.ToVisible());
            binder.Bind(() => deadlineLabeledTextView.Text, () => Model.Deadline);
            binder.Bind(() => simplifiedDocumentStatusTitleLabel.Text, () => Model.SimplifiedDocumentStatusText);
            binder.Bind(() => stateContractIdentifierTitleLabel.Text, () => Model.DocumentData.Data.Document.StateContractIdentifier);
            binder.Bind(() => invoiceSellerNumberLabel.Text, () => Model.DocumentData.SellerInvoiceNumber);
            binder.Bind(() => invoiceSellerNumberLabel.Hint, () => Model.DocumentData.SellerInvoiceNumberHint);
            binder.Bind(() => invoiceSellerNumberLabel.Visibility, () => Model.DocumentData.ShowSellerInvoiceNumber.ToVisible());  
            // This row holds the combined related-money/total text and is visible when
            // HasRelatedMoney is set. noMoneyLabel shows the plain sum only when there is no
            // related money and ShowMoney is set, so at most one of the two is visible.
            binder.Bind(() => sumMoneyLabeledArrowButton.TextFormatted, () => GetRelatedMoneyAndSum());
            binder.Bind(() => sumMoneyLabeledArrowButton.Visibility, () => Model.HasRelatedMoney.ToVisible());
            binder.Bind(() => noMoneyLabel.Sum, () => Model.Sum);
            binder.Bind(() => noMoneyLabel.Visibility, () => (!Model.HasRelatedMoney && Model.ShowMoney).ToVisible());
            binder.Bind(() => contractorLabeledArrowButton.Text, () => Model.DocumentData.ContractorName);
            binder.Bind(() => contractorLabeledArrowButton.Visibility, () => Model.DocumentData.ContractorNameShow.ToVisible());
            binder.Bind(() => contractorLabeledArrowButton.CanBeClicked, () => Model.DocumentData.ContractorNameClickable);
            binder.Bind(() => writeOffTypeTitleLabel.Text, () => Model.DocumentData.Data.Document.WriteOffTypeTitle);
            binder.Bind(() => consigneeLabeledArrowButton.Text, () => Model.DocumentData.ConsigneeName);
            binder.Bind(() => consigneeLabeledArrowButton.Visibility, () => Model.DocumentData.ConsigneeNameShow.ToVisible());
            binder.Bind(() => commentLabel.Hint, () => Model.CommentHintText);
            binder.Bind(() => commentLabel.Text, () => Model.DocumentData.Data.Comment);
            binder.Bind(() => commentLabel.Visibility, () => Model.DocumentData.Data.ShowComment.ToVisible());
            binder.Bind(() => itemsBlock.Visibility, () => Model.HaveItems.ToVisible());
            binder.Bind(() => itemQuasiList.Items, () => Model.Items);
            binder.Bind(() => customPlaceholdersQuasiList.Items, () => Model.CustomPlaceholders);
            binder.Bind(() => customPlaceholdersQuasiList.Visibility, () => Model.HaveCustomPlaceholders.ToVisible());
            binder.Bind(() => statusLabeledArrowButton.Visibility, () => Model.ShowStatus.ToVisible());
            // Binds to the private documentStatus property, so every status value pushed here
            // recolours the share button, title background and status text.
            binder.Bind(() => documentStatus, () => Model.DocumentData.Data.Document.Status);
            binder.Bind(() => statusLabeledArrowButton.Text, () => Model.GetStatusTitle());
            binder.Bind(() => statusLabeledArrowButton.Hint, () => Model.StatusHintText);
            // The placeholder is visible only when both HasRelatedMoney and ShowStatus are false,
            // that is, when neither the related-money row nor the status button is shown.
            binder.Bind(() => sumPlaceholderView.Visibility, () => (!Model.HasRelatedMoney && !Model.ShowStatus).ToVisible());
            binder.Bind(() => contractorLabeledArrowButton.Hint, () => Model.ContractorTitle);
            // Goes through the DocumentType setter, which picks the placeholder preview image and
            // may set the switcher's fade animations.
            binder.Bind(() => DocumentType, () => Model.DocumentData.Data.Document.Type);
            binder.Bind(() => fromContactorLabeledArrowButton.Text, () => Model.DocumentData.FromContractorName);
            binder.Bind(() => fromContactorLabeledArrowButton.Visibility, () => Model.DocumentData.FromContractorNameShow.ToVisible());
            binder.Bind(() => fromContactorLabeledArrowButton.CanBeClicked, () => Model.DocumentData.FromContractorClickable);
            binder.Bind(() => principalLabeledArrowButton.Text, () => Model.DocumentData.PrincipalName);
            binder.Bind(() => principalLabeledArrowButton.Visibility, () => Model.DocumentData.PrincipalNameShow.ToVisible());
            binder.Bind(() => shareFAB.Visibility, () => Model.DocumentData.CanShare.ToVisible());
            binder.Bind(() => invoiceOperationTypeLabel.Text, () => Model.GetInvoiceOperationTypeText);
            binder.Bind(() => invoiceOperationTypeLabel.Visibility, () => Model.DocumentData.ShowNdsOperationTypeTitle.ToVisible());
            // Goes through the Previews setter, which decodes the first stream and, on success,
            // replaces the placeholder set by DocumentType.
            binder.Bind(() => Previews, () => Model.Previews);

            // The top and bottom Diadoc rows get the same text and hint; ShowTopDiadocStatus and
            // ShowBottomDiadocStatus decide which position is visible.
            binder.Bind(() => diadocStatusTopLabeledTextView.Text, () => Model.DocumentData.DiadocStatus);
            binder.Bind(() => diadocStatusTopLabeledTextView.Hint, () => Model.DocumentData.DiadocStatusHint);
            binder.Bind(() => diadocStatusBottomLabeledTextView.Text, () => Model.DocumentData.DiadocStatus);
            binder.Bind(() => diadocStatusBottomLabeledTextView.Hint, () => Model.DocumentData.DiadocStatusHint);
            binder.Bind(() => diadocStatusTopLabeledTextView.Visibility, () => Model.ShowTopDiadocStatus.ToVisible());
            binder.Bind(() => diadocStatusBottomLabeledTextView.Visibility, () => Model.ShowBottomDiadocStatus.ToVisible());

            //операции
            binder.BindAction(createBaseOnButton.OnClick(), () => Model.CreateDocumentBaseOn());
            binder.BindAction(shareFAB.OnClick(), () => Model.GoToShareDocument());
            binder.BindAction(docPreviewImageSwitcher.OnClick(), () => Model.GoToPreview());
            // Inverts the model's flag, so the setter receives true while the preview is not yet
            // loaded.
            binder.Bind(() => PreviewLoader, () => Model.PreviewLoaded == false);
            binder.BindAction(deleteButton.OnClick(), () => Model.DeleteDocument());
            binder.BindAction(statusLabeledArrowButton.OnClick(), () => Model.ChangeStatus());
            binder.BindAction(contractorLabeledArrowButton.OnClick(), () => Model.GoToContractor());
            binder.BindAction(consigneeLabeledArrowButton.OnClick(), () => Model.GoToConsignee());
            binder.BindAction(fromContactorLabeledArrowButton.OnClick(), () => Model.GoToFromContractor());
            binder.BindAction(principalLabeledArrowButton.OnClick(), () => Model.GoToPrincipal());
            binder.BindAction(sumMoneyLabeledArrowButton.OnClick(), () => Model.GoToCreateRelationWithMoney());
            binder.Bind(() => createPlannedPaymentBaseOnButtonBlock.Visibility, () => Model.ShowCreatePlannedPayment.ToVisible());
            binder.BindAction(createPlannedPaymentBaseOnButton.OnClick(), () => Model.CreatePlannedPayment());
            
            // Lets the model invoke the binder's ScatterOnUiThread through its ReloadViewBadHack
            // event; each call to Bind adds one more subscription.
            Model.ReloadViewBadHack += binder.ScatterOnUiThread;
        }

        private Stream[] previews;
        /// <summary>
        /// Setting a null or empty array only stores it and leaves the current image. Otherwise the
        /// first stream alone is decoded and scaled to a width of 1000 plus a crop margin. The
        /// central 1000 pixels are then cut out, with the height capped at maxHeight.
        /// </summary>
        private Stream[] Previews
        {
            get => previews;
            set
            {
                previews = value;
                if (value == null || value.Any() == false)
                {
                    return;
                }

                int deltaWidthToCrop, resultWidth;
                Bitmap docPreviewSource;
                // The two universal transfer document types keep a 30-pixel margin; every other
                // type, null included, keeps 100.
                deltaWidthToCrop = documentType == MobileDocumentType.UniversalTransferDocumentSeller ||
                                   documentType == MobileDocumentType.UniversalTransferDocumentSeller15
                    ? 30
                    : 100;
                resultWidth = 1000 + deltaWidthToCrop;
                docPreviewSource = BitmapFactory.DecodeStream(value.First());
                if (docPreviewSource == null) return;

                // Keeps the aspect ratio using integer arithmetic. Example: a 2000×2828 source
                // with the 100 margin gives resultWidth 1100 and height 1100*2828/2000 = 1555.
                var height = resultWidth * docPreviewSource.Height / docPreviewSource.Width;
                var resultScalableBitmap = Bitmap.CreateScaledBitmap(docPreviewSource, resultWidth, height, true);
                if (resultScalableBitmap == null) return;

                const int maxHeight = 707;//точка стабилизации А4 для преобразования из изображения в Pdf
                // Continuing the example, the crop starts at x = 50 and takes 1000×707, because
                // 1555 exceeds maxHeight. A source that scales to under 707 pixels high keeps its
                // full height. With the 30 margin, the crop starts at x = 15 of a 1030-wide
                // bitmap.
                var resultBitmap = Bitmap.CreateBitmap(resultScalableBitmap, deltaWidthToCrop / 2, 0, 1000,
                    height >= maxHeight ? maxHeight : height);
                if (resultBitmap == null) return;
                
                // The null checks above end the setter early if decoding, scaling or cropping
                // yields no bitmap, so the placeholder image stays.
                docPreviewImageSwitcher?.SetImageDrawable(new BitmapDrawable(resultBitmap));
            }
        }

        /// <summary>
        /// Stores into _documentStatus, then derives three colours from the status, null included,
        /// for the share button, title background and status text.
        /// </summary>
        private MobileDocumentStatus? documentStatus
        {
            get => _documentStatus;
            set
            {
                _documentStatus = value;
                shareFAB.ChangeFabColor(value.GetDocumentStatusButtonColor());
                titleBackgroundBlock.SetBackgroundColor(value.GetDocumentStatusBackgroundColor());
                statusLabeledArrowButton.TextColor = value.GetDocumentStatusTextColor();
            }
        }

        /// <summary>
        /// Stores the type for the Previews crop, then shows a type-specific placeholder. Unknown,
        /// Bill and any unlisted type get no_previews_placeholder. The invoice types, the
        /// corrective invoice, the universal transfer types and the universal correction document
        /// each get their own drawable. Fade animations are set only while the preview has not been
        /// loaded before.
        /// </summary>
        private MobileDocumentType? DocumentType
        {
            get => documentType;
            set
            {
                documentType = value;
                switch (value)
                {
                    case MobileDocumentType.Unknown:
                    case MobileDocumentType.Bill:
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.no_previews_placeholder);
                        break;
                    case MobileDocumentType.Invoice:
                    case MobileDocumentType.Invoice15:
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.invoice_preview);
                        break;
                    case MobileDocumentType.Корректировочный_Счет_Фактура:
                    {
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.invoice_info_correction_preview);
                        break;
                    }
                    case MobileDocumentType.UniversalTransferDocumentSeller:
                    case MobileDocumentType.UniversalTransferDocumentSeller15:
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.document_preview);
                        break;
                    case MobileDocumentType.UniversalCorrectionDocumentSeller:
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.invoice_correction_preview);
                        break;
                    
                    default:
                        docPreviewImageSwitcher.SetImageResource(Resource.Drawable.no_previews_placeholder);
                        break;
                }

                //Добавлен анимейшн, выставляемый в переключалку до загрузки фона - убирать его не нужно, 
                //т.к. анимация в фоне заставляет трясти картинку, если та заранее не загрузилась.
                //1-загрузка картинки, 2-установка картинки на фон под анимейшеном, 3-установка анимейшн до загрузки, 
                //4-непрерывный цикл проигрывания анимейшена
                if (!Model.PreviewAlreadyLoaded)
                {
                    docPreviewImageSwitcher.SetInAnimation(this, Resource.Animation.fade_in);
                    docPreviewImageSwitcher.SetOutAnimation(this, Resource.Animation.fade_out);
                }
            }
        }


        /// <summary>
        /// Inflates the edit/dismiss menu and shows the edit item only when Model.CanEdit is set;
        /// returning true lets the menu be displayed.
        /// </summary>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_EditDismiss, menu);
            menu.FindItem(Resource.Id.actionEdit).SetVisible(Model.CanEdit);
            return true;
        }

        /// <summary>
        /// The edit item raises OnEditClick and reports the selection as handled; every other item
        /// is passed to the base activity.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.actionEdit:
                    OnEditClick();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Builds the text "related / total ₽", with thin spaces around the slash and before the
        /// rouble sign, then passes it to GetRubAndCopecksText with "/" as the separator to get
        /// spannable text. The total is formatted with one more false argument than the related
        /// amount.
        /// </summary>
        private Android.Text.SpannableStringBuilder GetRelatedMoneyAndSum()
        {
            var initialText = MoneyHelpers.FormatMoneyWithCopecksAndSpaces(Model.RelatedAmountMoney, false) + UTFThinsp +
                              '/' + UTFThinsp + MoneyHelpers.FormatMoneyWithCopecksAndSpaces(Model.Sum, false, false)
                              + UTFThinsp + "₽";
            return initialText.GetRubAndCopecksText("/");
        }

        /// <summary>
        /// View factory for the preview ImageSwitcher; the switcher calls MakeView whenever it
        /// needs a new child view.
        /// </summary>
        public class ImageViewFactory : Java.Lang.Object, ViewSwitcher.IViewFactory
        {
            private readonly Context context;

            public ImageViewFactory(Context context)
            {
                this.context = context;
            }

            public View MakeView()
            {
                // Adjusted bounds and FitCenter, inside full-width and wrap-content parameters,
                // make the image fill the switcher's width and take its height from the bitmap's
                // aspect ratio.
                ImageView imageView = new ImageView(context);
                imageView.SetAdjustViewBounds(true);
                imageView.SetScaleType(ImageView.ScaleType.FitCenter);
                imageView.LayoutParameters =
                    new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent);
                return imageView;
            }
        }
    }
}
