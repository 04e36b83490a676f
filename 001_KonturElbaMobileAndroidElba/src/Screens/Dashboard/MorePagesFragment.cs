/*
 * Shows the dashboard's "more" page: a column of navigation buttons whose clicks call go-to and
 * logout methods on MorePagesViewModel, with counters, counter colour and visibility bound to
 * model properties. OnFragmentCreate looks up every view, and Bind then wires them, so it depends
 * on those lookups having run. Counter updates arrive through the model's OnCounterChanged event.
 * When the model asks for it, the organization name is bound and, on selection, the action bar
 * switches to a custom title.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Android.Content.Res;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Screens.Tasks;
using Kontur.Elba.Mobile.Core.Business.Tasks;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class MorePagesFragment : BaseElbaFragment<MorePagesViewModel>
    {
        private View changeOrganizationBlock;
        private View debugCleanWrapper;

        private TextButtonWithImageAndArrow changeOrganizationButton;
        private TextButtonWithImageAndArrow contractorsButton;
        private TextButtonWithImageAndArrow plannedPaymentsButton;
        private TextButtonWithImageAndArrow tasksButton;
        private TextButtonWithImageAndArrow whatsNewButton;
        private TextButtonWithImageAndArrow contentButton;
        private TextButtonWithImageAndArrow requisitesButton;
        private TextButtonWithImageAndArrow settingsButton;
        private TextButtonWithImageAndArrow chatButton;
        private TextButtonWithImageAndArrow exitButton;
        private TextButtonWithImageAndArrow debugCleanButton;
        private TextButtonWithImageAndArrow lettersButton;
        private View tasksButtonDivider;
        private View lettersButtonDivider;

        /// <summary>
        /// Reports the model as ready at once and opts out of filter mode and the floating action
        /// button; ClickOnFAB accordingly does nothing.
        /// </summary>
        public override bool ModelInited => true;

        public override bool InFilterMode => false;

        public override bool ShowFAB => false;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so this one must
        /// stay even though it passes no view context or activity to the base.
        /// </summary>
        public MorePagesFragment() { }

        public MorePagesFragment(ViewContext viewContext, AppCompatActivity supportActivity) : base(viewContext, supportActivity) { }

        protected override int GetLayoutId() => Resource.Layout.MorePagesFragment;

        protected override void OnFragmentCreate(View view)
        {
            changeOrganizationBlock = view.FindViewById(Resource.Id.ChangeOrganizationBlockView);
            debugCleanWrapper = view.FindViewById(Resource.Id.DebugCleanBlockWrapper);
            changeOrganizationButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.ChangeOrganizationButton);
            // The organization name can be long, so this button keeps it on one line and cuts it
            // with an ellipsis.
            changeOrganizationButton.SingleLineWithEllipsize = true;
            contractorsButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.ContractorsButton);
            plannedPaymentsButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.PlannedPaymentsButton);
            tasksButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.TasksButton);
            whatsNewButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.WhatsNewButton);
            contentButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.ContentButton);
            tasksButtonDivider = view.FindViewById(Resource.Id.TasksButtonDivider);
            lettersButtonDivider = view.FindViewById(Resource.Id.LettersButtonDivider);
            requisitesButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.RequisitesButton);
            settingsButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.SettingsButton);
            chatButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.ChatButton);
            exitButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.ExitButton);
            debugCleanButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.DebugCleanButton);
            lettersButton = view.FindViewById<TextButtonWithImageAndArrow>(Resource.Id.LettersButton);
            // The What's new counter is set to the disabled colour once here and never rebound,
            // unlike the planned payments counter whose colour is bound in Bind.
            whatsNewButton.CounterDisabledColor = true;
        }

        public override void Bind(ModelBinder binder)
        {
            // Base bindings run first; the lines below add this page's click handlers and view
            // updates.
            base.Bind(binder);

            binder.BindAction(chatButton.OnClick(), () => Model.GoToChat());
            binder.BindAction(exitButton.OnClick(), () => Model.Logout());
            binder.BindAction(requisitesButton.OnClick(), () => Model.GoToRequisites());
            binder.BindAction(contractorsButton.OnClick(), () => Model.GoToContractor());
            binder.BindAction(plannedPaymentsButton.OnClick(), () => Model.GoToPlannedPayments());
            binder.BindAction(tasksButton.OnClick(), () => Model.GoToTasks());
            binder.BindAction(whatsNewButton.OnClick(), () => Model.GoToWhatsNew());
            binder.BindAction(contentButton.OnClick(), () => Model.GoToElbaContent());
            binder.BindAction(lettersButton.OnClick(), () => Model.GoToLetters());
            binder.BindAction(settingsButton.OnClick(), () => Model.GoToSettings());

            // The debug block is shown only when ShowDebugButton is true; its click handler is
            // wired regardless but cannot be reached while the block is hidden.
            binder.Bind(() => debugCleanWrapper.Visibility, () => Model.ShowDebugButton.ToVisible());
            binder.BindAction(debugCleanButton.OnClick(), () => Model.DebugClean());
            binder.BindAction(changeOrganizationButton.OnClick(), () => Model.ChangeOrganization());
            // The change-organization counter shows OtherOrganizationsWithLettersCount, and the
            // whole block is hidden when HaveManyOrganizations is false.
            binder.Bind(() => changeOrganizationButton.CounterValue, () => Model.OtherOrganizationsWithLettersCount);
            binder.Bind(() => changeOrganizationBlock.Visibility, () => Model.HaveManyOrganizations.ToVisible());
            binder.Bind(() => chatButton.CounterValue, () => Model.UnreadChatMessages);
            binder.Bind(() => tasksButton.CounterValue, () => Model.TasksCount);
            binder.Bind(() => plannedPaymentsButton.CounterValue, () => Model.NotPayedPlannedPaymentCount);
            // Inverted: a highlighted unpaid count shows the counter in its normal colour,
            // otherwise the disabled colour is used.
            binder.Bind(() => plannedPaymentsButton.CounterDisabledColor, () => !Model.NotPayedPlannedPaymentHighlighted);
            binder.Bind(() => lettersButton.CounterValue, () => Model.LettersCount);
            binder.Bind(() => whatsNewButton.CounterValue, () => Model.UnreadWhatsNewCount);
            binder.Bind(() => contentButton.CounterValue, () => Model.UnreadContentCount);
            binder.Bind(() => plannedPaymentsButton.Visibility, () => Model.ShowPlannedPaymentButton.ToVisible());
            binder.Bind(() => tasksButton.Visibility, () => Model.ShowTasksButton.ToVisible());
            // Each divider follows the same flag as its button, so hiding the tasks or letters
            // button leaves no stray divider line.
            binder.Bind(() => tasksButtonDivider.Visibility, () => Model.ShowTasksButton.ToVisible());
            binder.Bind(() => lettersButton.Visibility, () => Model.ShowLettersButton.ToVisible());
            binder.Bind(() => lettersButtonDivider.Visibility, () => Model.ShowLettersButton.ToVisible());

            // Checked once at bind time: if ShowOrganizationName turns true later, no binding for
            // the name is added.
            if (Model.ShowOrganizationName)
                binder.Bind(() => dashboardOrganizationNameTextView.Text, () => Model.OrganizationName);

            // Each OnCounterChanged event calls the binder's ScatterOnUiThread, so changed
            // counters reach the views without rebinding.
            Model.OnCounterChanged += binder.ScatterOnUiThread;
        }

        /// <summary>
        /// With the organization name shown, the action bar's default title is hidden, its custom
        /// view enabled, and Model.Title is written once into the title text view; it is not bound,
        /// so a later title change appears only on the next selection.
        /// </summary>
        public override async System.Threading.Tasks.Task OnSelected()
        {
            await base.OnSelected();

            if (Model.ShowOrganizationName)
            {
                supportActivity.SupportActionBar.SetDisplayShowTitleEnabled(false);
                supportActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
                dashboardTitleTextView.Text = Model.Title;
            }
        }

        public override void ClickOnFAB() { }
    }
}
