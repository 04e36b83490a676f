/*
 * Final screen after a planned payment or self-insurance flow, driven entirely by the model: an
 * icon, an HTML title and text, and one or two buttons. The PageMode property is bound to
 * Model.Mode, and its setter picks the icon, so the model decides which of the three icon groups
 * appears. The back arrow is hidden and the back key is ignored, which leaves the buttons as the
 * way out.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
  [NavigationBarWhite]
  [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
  public class SelfInsuranceAndPlannedPaymentCompleteActivity : BaseElbaActivity<SelfInsuranceAndPlannedPaymentCompleteViewModel>
  {
    private ImageView imageView;
    private SpecialTextView titleSpecialTextView;
    private SpecialTextView textSpecialTextView;
    private Button firstButton;
    private Button secondButton;

    /// <summary>
    /// Hides the divider under the top toolbar on this screen.
    /// </summary>
    protected override bool ShowTopToolbarDivider => false;

    protected override int GetLayoutId()
    {
      return Resource.Layout.self_insurance_and_planned_payment_complete;
    }

    protected override void OnActivityCreate()
    {
      imageView = FindViewById<ImageView>(Resource.Id.imageView);
      titleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.titleSpecialTextView);
      textSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.textSpecialTextView);
      firstButton = FindViewById<Button>(Resource.Id.firstButton);
      secondButton = FindViewById<Button>(Resource.Id.secondButton);
    }

    protected override void OnResume()
    {
      // The arrow is hidden on both sides of base.OnResume, so it stays hidden whatever state the
      // base call leaves it in.
      ShowBackArrow(false);
      base.OnResume();
      ShowBackArrow(false);
    }

    /// <summary>
    /// The back press is swallowed without calling the base, so the back key does not close the
    /// activity.
    /// </summary>
    public override void OnBackPressed() { }

    public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
    {
      // Each value written here runs the PageMode setter, which needs the imageView found in
      // OnActivityCreate.
      binder.Bind(() => PageMode, () => Model.Mode);
      binder.Bind(() => titleSpecialTextView.Html, () => Model.PageTitle);
      binder.Bind(() => textSpecialTextView.Html, () => Model.PageText);
      binder.Bind(() => textSpecialTextView.Visibility, () => Model.ShowPageText.ToVisible());
      binder.Bind(() => secondButton.Visibility, () => Model.ShowSecondButton.ToVisible());
      binder.Bind(() => firstButton.Text, () => Model.MainButtonTitle);
      binder.Bind(() => secondButton.Text, () => Model.SecondButtonTitle);
      binder.BindAction(firstButton.OnClick(), Model.ClickOnFirstButton);
      binder.BindAction(secondButton.OnClick(), Model.ClickOnSecondButton);
      // A click anywhere on the text view counts as a link click, because the text is HTML.
      binder.BindAction(textSpecialTextView.OnClick(), Model.ClickOnLinkInText);
    }

    private SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode pageMode = (SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode)0xffff;
    public SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode PageMode
    {
      get { return pageMode; }
      set
      {
        // Stored before the switch, so the getter returns the new mode even when the setter then
        // throws.
        pageMode = value;
        // Modes are grouped by icon: done, left to finish in a bank or with downloaded documents,
        // and failed.
        switch (value) {
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.Success:
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.PaidInUMoney:
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.SavedToPlannedPayment:
            imageView.SetImageResource(Resource.Drawable.completed);
            break;
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.GoToInternetBank:
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.DownloadedForBank:
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.DownloadedQuittanceForSberbank:
            imageView.SetImageResource(Resource.Drawable.billiard_ball);
            break;
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.Fail:
          case SelfInsuranceAndPlannedPaymentCompleteViewModel.PageMode.PartFail:
            imageView.SetImageResource(Resource.Drawable.error);
            break;
          // Any mode outside the three groups throws, so each new mode added to the model needs a
          // case here.
          default:
            throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
      }
    }
  }
}
