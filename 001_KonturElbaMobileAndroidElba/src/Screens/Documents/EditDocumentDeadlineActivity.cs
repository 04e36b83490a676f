/*
 * Screen for editing a document's deadline in days. Bind ties the number field and the hint text
 * under it to the view model, and the toolbar save item raises OnSaveClick, which Bind wires to
 * Model.Save. Validation errors pushed by the model are shown in the error view, with the scroll
 * reset to the top. OnActivityCreate looks up the views that Bind and the error handler use later.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using System;
using System.Linq;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Android.App.Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]
    public class EditDocumentDeadlineActivity : BaseElbaActivity<EditDocumentDeadlineViewModel>
    {
        /// <summary>
        /// Starts with an empty handler, so OnSaveClick() can be raised even before Bind adds the
        /// save action.
        /// </summary>
        public event Action OnSaveClick = () => { };

        SpecialTextView deadlineDaysTextView;
        LabeledNumberEditText deadlineLabeledNumberEditText;
        NestedScrollView mainScrollView;
        ErrorView errorView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.document_edit_deadline_layout;
        }


        protected override void OnActivityCreate()
        {
            deadlineLabeledNumberEditText = FindViewById<LabeledNumberEditText>(Resource.Id.deadlineLabeledNumberEditText);
            deadlineDaysTextView = FindViewById<SpecialTextView>(Resource.Id.deadlineDaysTextView);
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.mainScroolView);
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => deadlineDaysTextView.Text, () => Model.DeadlineUnderText);
            binder.Bind<decimal?>(() => deadlineLabeledNumberEditText.Sum, () => Model.DeadlineDays);
            binder.Bind(() => deadlineDaysTextView.Visibility, () => Model.ShowDeadlineDays.ToVisible());
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());
            // Each update replaces the list shown. A non-empty list also scrolls the page back to
            // its top, while an empty one only clears the error view.
            Model.validation.updateErrorList += errors => {
                errorView.Errors = errors;
                if (errors.Any())
                {
                    mainScrollView.ScrollTo(0, 0);
                }
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var res = true;
            // The save item comes from the menu inflated in OnCreateOptionsMenu. It is consumed
            // here by returning true, and every other item goes to the base handling.
            if (item.ItemId == Resource.Id.saveNavigation)
            {
                OnSaveClick();
            }
            else
            {
                res = base.OnOptionsItemSelected(item);
            }

            return res;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.drafts_navigation_save, menu);
            return true;
        }
    }
}
