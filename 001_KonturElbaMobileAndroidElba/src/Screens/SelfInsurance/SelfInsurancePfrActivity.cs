/*
 * Binds a layout of sum, USN, ENVD, patent and USN-excess blocks to a SelfInsurancePfrViewModel
 * and forwards taps to it. OnActivityCreate must run before Bind, because Bind dereferences every
 * view field that only OnActivityCreate assigns. Bind wires each view property to a model
 * expression and each tap to a model method, and subscribes the binder to the model's ReloadView
 * event. Tapping the ENVD subtitle sets a flag that OnResume consumes to reload the model once
 * when the screen comes back.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance {
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SelfInsurancePfrActivity : BaseElbaActivity<SelfInsurancePfrViewModel> {
        private QuasiEditLabeledArrowButton usnQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton patentQuasiEditLabeledArrowButton;
        private SpecialTextView envdSubtitleSpecialTextView;
        private QuasiEditLabeledArrowButton sumQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton envdQuasiEditLabeledArrowButton;
        private View usnBlockView;
        private View envdBlockView;
        private View patentBlockView;
        private SpecialTextView orgCloseWarningTextView;
        /// <summary>
        /// Set just before GoToEnvdInWeb is started from the ENVD subtitle tap; OnResume reads it
        /// and clears it, so the reload happens once per such tap and not on every resume.
        /// </summary>
        private bool wentToBrowser;
        /// <summary>
        /// Editable counterpart of the read-only sum row, holding a manual sum and a button that
        /// restores the Elba sum.
        /// </summary>
        private View sum1PercentBlockView;
        private LabeledDecimalEditText sum1PercentDecimalEditText;
        private Button sum1PercentReturnElbaSumButton;
        /// <summary>
        /// Container for the USN excess controls; its own visibility comes from ShowUsnExcessBlock,
        /// while the controls inside switch between a value state and an empty state.
        /// </summary>
        private View usnExcessBlock;
        private QuasiEditLabeledArrowButton usnExcessArrowButton;
        private Button usnExcessButton;
        private SpecialTextView usnExcessSubtitle;
        private SpecialTextView usnExcessSubhint;

        protected override int GetLayoutId() {
            return Resource.Layout.SelfInsurancePfrScreen;
        }

        protected override void OnResume() {
            base.OnResume();
            // Clearing the flag first means later resumes skip the reload until the subtitle is
            // tapped again. FireAndForget starts Reload without awaiting it, so OnResume returns
            // at once.
            if (wentToBrowser) {
                wentToBrowser = false;
                Model.Reload().FireAndForget();
            }
        }

        /// <summary>
        /// Ids are resolved against the content view from GetLayoutId; FindViewById returns null
        /// for an id that layout lacks, which Bind would then hit.
        /// </summary>
        protected override void OnActivityCreate() {
            sumQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.SumQuasiEditLabeledArrowButton);
            usnQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.UsnQuasiEditLabeledArrowButton);
            envdQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.totalEnvdQuasiEditLabeledArrowButton);
            patentQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.patentQuasiEditLabeledArrowButton);
            sum1PercentBlockView = FindViewById(Resource.Id.Sum1PercentBlock);
            sum1PercentDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.Sum1PercentDecimalEditText);
            sum1PercentReturnElbaSumButton = FindViewById<Button>(Resource.Id.Sum1PercentReturnElbaSumButton);
            usnBlockView = FindViewById(Resource.Id.UsnBlock);
            envdBlockView = FindViewById(Resource.Id.envdBlock);
            patentBlockView = FindViewById(Resource.Id.patentBlock);
            orgCloseWarningTextView = FindViewById<SpecialTextView>(Resource.Id.orgCloseWarningTextView);
            envdSubtitleSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.envdSubtitleSpecialTextView);
            usnExcessBlock = FindViewById(Resource.Id.UsnExcessBlock);
            usnExcessArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.UsnExcessWithValueButton);
            usnExcessButton = FindViewById<Button>(Resource.Id.UsnExcessButton);
            usnExcessSubtitle = FindViewById<SpecialTextView>(Resource.Id.UsnExcessSubtitle);
            usnExcessSubhint = FindViewById<SpecialTextView>(Resource.Id.UsnExcessSubhint);
        }

        public override void Bind(ModelBinder binder) {
            // After this subscription, every ReloadView raise by the model calls the binder's
            // ScatterOnUiThread.
            Model.ReloadView += binder.ScatterOnUiThread;

            // The subtitle text carries an HTML link, but the browser is opened by the OnClick
            // binding further down, which calls GoToEnvdInWeb.
            envdSubtitleSpecialTextView.SetHtmlWithLinks("Доход по ЕНВД рассчитан по формуле. Чтобы его изменить, <a href=#>войдите в Эльбу через браузер</a>");

            // The sum and ENVD rows are display-only here: their arrows are hidden and no click is
            // bound to either of them.
            sumQuasiEditLabeledArrowButton.ShowArrow = false;

            envdQuasiEditLabeledArrowButton.ShowArrow = false;

            binder.Bind(() => sumQuasiEditLabeledArrowButton.Text, () => Model.Sum);
            binder.Bind(() => usnQuasiEditLabeledArrowButton.Hint, () => Model.UsnTitle);
            binder.Bind(() => usnQuasiEditLabeledArrowButton.Text, () => Model.Usn);
            binder.Bind(() => envdQuasiEditLabeledArrowButton.Text, () => Model.Envd);
            binder.Bind(() => patentQuasiEditLabeledArrowButton.Text, () => Model.Patent);
            binder.Bind(() => patentQuasiEditLabeledArrowButton.Hint, () => Model.PatentHint);

            binder.Bind(() => orgCloseWarningTextView.IsVisible, () => Model.ShowOrgCloseWarningText);
            binder.Bind(() => orgCloseWarningTextView.Text, () => Model.OrgCloseWarningText);

            // This row and the editable 1% block below use opposite conditions on EditableSum. A
            // true value shows the editable block, and a false value shows this read-only row.
            binder.Bind(() => sumQuasiEditLabeledArrowButton.IsVisible, () => Model.EditableSum == false);

            binder.Bind(() => sum1PercentBlockView.Visibility, () => Model.EditableSum.ToVisible());
            binder.Bind(() => sum1PercentDecimalEditText.Sum, () => Model.ManualSum);
            binder.Bind(() => sum1PercentReturnElbaSumButton.Visibility, () => Model.ShowReturnElbaSum.ToVisible());
            binder.BindAction(sum1PercentReturnElbaSumButton.OnClick(), () => Model.ReturnElbaSum());

            binder.Bind(() => usnBlockView.Visibility, () => Model.ShowUsn.ToVisible());
            binder.Bind(() => envdBlockView.Visibility, () => Model.ShowEnvd.ToVisible());
            binder.Bind(() => patentBlockView.Visibility, () => Model.ShowPatent.ToVisible());

            // The flag is set before GoToEnvdInWeb runs, and its result is returned to the binder,
            // so the next OnResume knows to reload.
            binder.BindAction(envdSubtitleSpecialTextView.OnClick(), () => {
                wentToBrowser = true;
                return Model.GoToEnvdInWeb();
            });
            binder.BindAction(usnQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeUsn());
            binder.BindAction(patentQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangePatents());

            binder.Bind(() => usnExcessBlock.Visibility, () => Model.ShowUsnExcessBlock.ToVisible());
            binder.Bind(() => usnExcessArrowButton.Text, () => Model.UsnExcess);
            // ShowUsnExcessValue splits the excess block into two states. True shows the arrow
            // button with the value and the subhint; false shows the plain button and the
            // subtitle. Both buttons call ChangeUsnExcess, so either state leads to the same edit
            // action.
            binder.Bind(() => usnExcessArrowButton.Visibility, () => Model.ShowUsnExcessValue.ToVisible());
            binder.Bind(() => usnExcessButton.Visibility, () => (!Model.ShowUsnExcessValue).ToVisible());
            binder.Bind(() => usnExcessSubtitle.Visibility, () => (!Model.ShowUsnExcessValue).ToVisible());
            binder.Bind(() => usnExcessSubhint.Visibility, () => Model.ShowUsnExcessValue.ToVisible());
            binder.Bind(() => usnExcessSubhint.Text, () => Model.UsnExcessHint);
            binder.BindAction(usnExcessArrowButton.OnClick(), () => Model.ChangeUsnExcess());
            binder.BindAction(usnExcessButton.OnClick(), () => Model.ChangeUsnExcess());
        }
    }
}
