/*
 * Shows an edit form for surname, name and patronymic, backed by SetFioViewModel. The three
 * labeled text fields are bound to the matching parts of Model.Fio. The save menu item raises
 * OnSaveClick, which the binder links to Model.Save. Validation lists published by the model are
 * shown in the error view. Bind dereferences the view fields and sets the title from the model, so
 * it depends on OnActivityCreate having looked the views up.
 */
using Android.App;
using Android.Support.V4.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Modals.SetFio;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using System;
using System.Linq;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation |
                                                                               global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SetFioActivity : BaseElbaActivity<SetFioViewModel>
    {
        /// <summary>
        /// Starts with an empty delegate, so OnSaveClick() can be raised safely even before Bind
        /// has attached Model.Save.
        /// </summary>
        public event Action OnSaveClick = () => { };
        
        private ErrorView errorView;
        private LabeledEditText surnameLabeledEditText;
        private LabeledEditText nameLabeledEditText;
        private LabeledEditText patronymicLabeledEditText;
        private NestedScrollView mainScrollView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_set_fio;
        }

        protected override void OnActivityCreate()
        {
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.mainScrollView);

            surnameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.surname_labeled_edit_text);
            nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.name_labeled_edit_text);
            patronymicLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.patronymic_labeled_edit_text);
        }

        public override void Bind(ModelBinder binder)
        {
            Title = Model.Title;
            
            binder.Bind(() => nameLabeledEditText.Text, () => Model.Fio.Name);
            binder.Bind(() => surnameLabeledEditText.Text, () => Model.Fio.Surname);
            binder.Bind(() => patronymicLabeledEditText.Text, () => Model.Fio.Patronymic);
            
            // The binder receives a subscribe lambda instead of a view event. Model.Save is
            // therefore reached only through OnSaveClick, which fires when the save_menu item is
            // tapped.
            binder.BindAction(action => OnSaveClick += action, Model.Save);

            // Every list the validation publishes replaces the error view's contents. A non-empty
            // list also scrolls mainScrollView back to (0,0), so the form is shown from its top.
            // An empty list clears the errors without scrolling.
            Model.validation.updateErrorList += list =>
                                                {
                                                    errorView.Errors = list;

                                                    if (list.Any())
                                                        mainScrollView.ScrollTo(0,0);
                                                };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only save_menu is handled here and reported as consumed by returning true. Any other
            // item, such as navigation, goes to the base implementation.
            if (item.ItemId == Resource.Id.save_menu)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the save_menu resource into the options menu. Returning true makes the menu
            // displayed.
            MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            return true;
        }
    }
}
