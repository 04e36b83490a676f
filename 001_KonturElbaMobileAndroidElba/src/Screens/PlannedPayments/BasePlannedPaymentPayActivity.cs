/*
 * Base screen for paying a planned payment, generic over the view model and its init data.
 * OnActivityCreate looks up the views and attaches a horizontal paging layout manager and a
 * payment-method adapter to the RecyclerView. Bind then uses those fields to wire every label,
 * input and button to the model. Two callbacks run the other way: the model scrolls the carousel
 * through ScrollToItem and refreshes the bound views through ReloadView. OnResume reloads the
 * model after the user comes back from the browser, or when the model asks for it.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
  [InnerPageStyle]
  public class BasePlannedPaymentPayActivity<TModel, TInitModel> : BaseElbaActivity<TModel> where TModel : BasePlannedPaymentPayViewModel<TInitModel> where TInitModel : BasePaymentPayViewModelInitInformation
  {
    /// <summary>
    /// Used only to run model-requested scrolling on the UI thread, because the layout manager
    /// works on views.
    /// </summary>
    [Inject]
    private IUiThread uiThread;
    private SpecialTextView sumTitleTextView;
    private LabeledNumberEditText numberEditText;
    private QuasiEditLabeledArrowButton numberQuasiEditLabeledArrowButton;
    private RecyclerView recyclerView;
    private Button completeButton;
    private Button downloadButton;
    private MoneyTextView sumTextView;
    private PlannedPaymentMethodsAdapter adapter;
    private HorizontalPagingLayoutManager layoutManager;
    private SpecialTextView defaultBankTextView;
    private SpecialTextView integrateBankInWebSpecialTextView;
    /// <summary>
    /// Set by the bank-link click in Bind and cleared in OnResume, so that coming back from the
    /// browser triggers one reload.
    /// </summary>
    private bool wentToBrowser;
    private SpecialTextView numberInformationSpecialTextView;

    protected override int GetLayoutId() {
      return Resource.Layout.base_planned_payment_pay;
    }

    protected override void OnResume() {
      base.OnResume();
      // After the browser the model is reloaded even when NeedToReload is false; otherwise it
      // reloads only on the model's request. The reload task is not awaited, so OnResume returns
      // at once.
      if (wentToBrowser) {
        wentToBrowser = false;
        Model.Reload().FireAndForget();
      }
      else
      {
      if (Model.NeedToReload) {
        Model.Reload().FireAndForget();
      }
    }
    }

    protected override void OnActivityCreate()
    {
      sumTitleTextView = FindViewById<SpecialTextView>(Resource.Id.sumTitleTextView);
      sumTextView = FindViewById<MoneyTextView>(Resource.Id.sumTextView);
      defaultBankTextView = FindViewById<SpecialTextView>(Resource.Id.defaultBankTextView);
      integrateBankInWebSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.integrateBankInWebSpecialTextView);
      numberEditText = FindViewById<LabeledNumberEditText>(Resource.Id.numberEditText);
      numberQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.numberQuasiEditLabeledArrowButton);
      numberInformationSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.numberInformationSpecialTextView);
      recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
      completeButton = FindViewById<Button>(Resource.Id.completeButton);
      downloadButton = FindViewById<Button>(Resource.Id.downloadButton);
      // Must exist before Bind runs, because Bind gives it the selection callback and scrolls it
      // by index.
      layoutManager = new HorizontalPagingLayoutManager(this, recyclerView, true);
      recyclerView.SetLayoutManager(layoutManager);
      adapter = new PlannedPaymentMethodsAdapter(LayoutInflater);
      recyclerView.SetAdapter(adapter);
    }

    public override void Bind(ModelBinder binder)
    {
      // The link inside this HTML has no real target; taps anywhere on the text view go to the
      // click binding further down.
      integrateBankInWebSpecialTextView.SetHtmlWithLinks("Чтобы отправить платёжку в&nbsp;интернет-банк, <a href=#>настройте&nbsp;с&nbsp;ним\u00A0связь\u00A0в&nbsp;браузере</a>");
      sumTextView.Currency = "";
      sumTextView.TurnOffCopecsColor = true;
      binder.Bind(() => adapter.Items, () => Model.Items);
      // Paging to an item reports its index to Model.SelectItem; the opposite direction, from
      // model to carousel, goes through ScrollToItem below.
      binder.BindAction<int>(action => layoutManager.OnItemSelected = action, value => Model.SelectItem(value));
      Model.ScrollToItem = itemIndex => uiThread.Invoke(() => { layoutManager.ScrollToItemByIndex(itemIndex); });
      binder.Bind(() => sumTitleTextView.Text, () => Model.SumTitle);
      binder.Bind(() => sumTextView.Sum, () => Model.Sum);
      // The payment order number has two alternative controls, a typed field and a selector
      // button, each shown by its own model flag; both share the same warning text and hint.
      binder.Bind(() => numberEditText.Visibility, () => Model.ShowNumberInput.ToVisible());
      binder.Bind(() => numberEditText.Sum, () => Model.PaymentOrder);
      binder.Bind(() => numberEditText.WarningText, () => Model.PaymentOrderWarningText);
      binder.Bind(() => numberEditText.Hint, () => Model.NumberFieldHint);
      binder.BindAction(numberEditText.OnTextChange(), Model.PaymentOrderNumberChanged);
      binder.Bind(() => numberQuasiEditLabeledArrowButton.Visibility, () => Model.ShowNumberSelector.ToVisible());
      binder.Bind(() => numberQuasiEditLabeledArrowButton.Text, () => Model.PaymentOrderText);
      binder.Bind(() => numberQuasiEditLabeledArrowButton.WarningText, () => Model.PaymentOrderWarningText);
      binder.Bind(() => numberQuasiEditLabeledArrowButton.Hint, () => Model.NumberFieldHint);
      binder.Bind(() => numberInformationSpecialTextView.Visibility, () => Model.ShowNumberInformation.ToVisible());
      binder.Bind(() => numberInformationSpecialTextView.Text, () => Model.NumberInformation);
      // The selector does not edit in place; a click calls ChangePaymentOrder instead.
      binder.BindAction(numberQuasiEditLabeledArrowButton.OnClick(), Model.ChangePaymentOrder);
      binder.Bind(() => completeButton.Text, () => Model.CompleteButtonTitle);
      // The complete and download buttons are enabled and disabled together through
      // ButtonsEnabled.
      binder.Bind(() => completeButton.Enabled, () => Model.ButtonsEnabled);
      binder.BindAction(completeButton.OnClick(), Model.Complete);
      binder.Bind(() => downloadButton.Text, () => Model.DownloadButtonTitle);
      binder.Bind(() => downloadButton.Visibility, () => Model.ShowDownloadButton.ToVisible());
      binder.Bind(() => downloadButton.Enabled, () => Model.ButtonsEnabled);
      binder.BindAction(downloadButton.OnClick(), Model.Download);
      binder.Bind(() => defaultBankTextView.Visibility, () => Model.ShowDefaultText.ToVisible());
      binder.Bind(() => integrateBankInWebSpecialTextView.Visibility, () => Model.ShowConnectToBankText.ToVisible());
      binder.BindAction(integrateBankInWebSpecialTextView.OnClick(), () => {
        // Set before GoToBankInWeb runs, so the flag is already in place when the activity resumes
        // from the browser.
        wentToBrowser = true;
        return Model.GoToBankInWeb();
      });
      // Assigned after all bindings exist, so a view refresh triggered by the model covers every
      // binding above and runs on the UI thread.
      Model.ReloadView = binder.ScatterOnUiThread;
    }
  }
}
