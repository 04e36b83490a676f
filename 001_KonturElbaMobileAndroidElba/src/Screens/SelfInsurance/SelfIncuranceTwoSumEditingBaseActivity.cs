/*
 * Binds a two-amount editing screen to a view model constrained to
 * SelfIncuranceTwoSumEditingViewModel. OnActivityCreate looks up the two amount buttons and the
 * subtitle once, then Bind links their hint, text, arrow and warning to the model and routes taps
 * to the model's change methods. Subclasses only fix the concrete model type.
 */
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    public abstract class SelfIncuranceTwoSumEditingBaseActivity<TModel> : BaseElbaActivity<TModel>
        where TModel : SelfIncuranceTwoSumEditingViewModel
    {
        /// <summary>
        /// Assigned in OnActivityCreate; Bind dereferences these fields, so it depends on that
        /// lookup having run first.
        /// </summary>
        private QuasiEditLabeledArrowButton sum1QuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton sum2QuasiEditLabeledArrowButton;
        private SpecialTextView subtitleTextView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.selfemployed_two_sum_edit_activity;
        }

        protected override void OnActivityCreate()
        {
            sum1QuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.sum);
            sum2QuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.sum2);
            subtitleTextView = FindViewById<SpecialTextView>(Resource.Id.self_employed_two_sum_edit_description);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => sum1QuasiEditLabeledArrowButton.Hint, () => Model.SumHint1);
            binder.Bind(() => sum1QuasiEditLabeledArrowButton.Text, () => Model.Sum1);
            // The arrow follows EditingEnabled, so with editing off both buttons look read-only,
            // though the click actions below are bound regardless.
            binder.Bind(() => sum1QuasiEditLabeledArrowButton.ShowArrow, () => Model.EditingEnabled);
            binder.Bind(() => sum1QuasiEditLabeledArrowButton.WarningText, () => Model.SumWarning1);

            binder.Bind(() => sum2QuasiEditLabeledArrowButton.Hint, () => Model.SumHint2);
            binder.Bind(() => sum2QuasiEditLabeledArrowButton.Text, () => Model.Sum2);
            binder.Bind(() => sum2QuasiEditLabeledArrowButton.ShowArrow, () => Model.EditingEnabled);
            binder.Bind(() => sum2QuasiEditLabeledArrowButton.WarningText, () => Model.SumWarning2);

            // ShowSubtitle shows or hides the subtitle, and its text is bound separately.
            binder.Bind(() => subtitleTextView.Visibility, () => Model.ShowSubtitle.ToVisible());
            binder.Bind(() => subtitleTextView.Text, () => Model.Subtitle);
            // Taps only notify the model; ChangeSum1 and ChangeSum2 decide what happens next.
            binder.BindAction(sum1QuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeSum1());
            binder.BindAction(sum2QuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeSum2());
        }
    }
}
