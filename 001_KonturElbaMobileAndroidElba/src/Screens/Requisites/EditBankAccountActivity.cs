/*
 * Adds bank-integration state to the shared bank-account edit screen. Blocks are shown according
 * to the model's integration flags, and the account fields are enabled only when the model allows
 * editing. Tapping the link opens bank setup in a browser and sets a flag, so that the next
 * OnResume reloads the integration state. ReloadView is pointed at the binder so the model can
 * push the reloaded values back to the views on the UI thread.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class EditBankAccountActivity : BaseEditBankAccountActivity<EditBankAccountViewModel>
    {
        /// <summary>
        /// Set only by the browser link and cleared on the next resume, so ordinary resumes do not
        /// trigger a reload.
        /// </summary>
        private bool wentToBrowser;

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            binder.Bind(() => canBeIntegratedBlock.Visibility, () => Model.CanBeIntegrated.ToVisible());
            binder.Bind(() => integratedBlock.Visibility, () => Model.Integrated.ToVisible());
            string url = @"<a href=#>Настройте связь с банком в браузере</a>, чтобы&nbsp;доходы и расходы загружались автоматически, а вы отправляли платёжки из Эльбы сразу в&nbsp; интернет-банк";
            // The anchor's href is "#", so the link serves only as a tap target; the navigation
            // itself is done by the action bound below.
            canBeIntegratedLink.SetHtmlWithLinks(url);
            binder.BindAction(canBeIntegratedLink.OnClick(),
                () =>
                {
                    wentToBrowser = true;
                    return Model.GoToBankInWeb();
                });
            binder.Bind(() => accountNumber.Enabled, () => Model.CanBeEdited);
            binder.Bind(() => bankQuasiEditLabeledArrowButton.Enabled, () => Model.CanBeEdited);

            // The model calls this to refresh the views. ScatterOnUiThread marshals the update
            // onto the UI thread, which matters because ReloadIntegrationState is not awaited.
            Model.ReloadView = binder.ScatterOnUiThread;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (wentToBrowser)
            {
                // The flag is cleared before the reload starts, so a quick second resume does not
                // start another reload.
                wentToBrowser = false;
                Model.ReloadIntegrationState().FireAndForget();
            }
        }
    }
}
