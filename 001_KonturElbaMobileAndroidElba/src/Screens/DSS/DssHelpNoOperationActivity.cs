/*
 * Shows help for a failed operation. It fills two labels with the certificate name and date from
 * the model and wires a save-link button to Model.SaveLink. OnActivityCreate stores the views and
 * Bind dereferences them, so Bind must come after it.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.DSS
{
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    [NavigationBarWhite]
    public class DssHelpNoOperationActivity : BaseElbaActivity<DssHelpNoOperationViewModel>
    {
        private Button saveLinkButton;
        /// <summary>
        /// Both labels are bound through Text, not Html, unlike the message on the error screen.
        /// </summary>
        private SpecialTextView certNameLabelTextView;
        private SpecialTextView certDateLabelTextView;

        protected override int GetLayoutId() => Resource.Layout.activity_dss_help_no_operation;

        protected override void OnActivityCreate()
        {
            saveLinkButton = FindViewById<Button>(Resource.Id.button__save_link);
            certNameLabelTextView = FindViewById<SpecialTextView>(Resource.Id.label_cert_name);
            certDateLabelTextView = FindViewById<SpecialTextView>(Resource.Id.label_cert_date);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(saveLinkButton.OnClick(), () => Model.SaveLink());
            // CertName and CertDate are shown exactly as the model gives them; no formatting of
            // the date happens in this activity.
            binder.Bind(() => certNameLabelTextView.Text, () => Model.CertName);
            binder.Bind(() => certDateLabelTextView.Text, () => Model.CertDate);
        }
    }
}
