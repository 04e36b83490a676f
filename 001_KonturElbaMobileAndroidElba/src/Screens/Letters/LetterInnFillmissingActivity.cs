/*
 * Screen with one numeric field, two-way bound to Model.Inn, and a Save item in the toolbar menu.
 * OnActivityCreate finds the views and Bind wires them up. The field is disabled and a progress
 * bar is shown while Model.LoadingDataFromFocus is true. Model.validation pushes error lists into
 * the ErrorView. Save taps go through OnSaveClick to Model.Save, and Model.SaveButtonEnabled
 * controls whether the item can be tapped.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Letters;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters
{
    
    [InnerPageStyle]
    [Activity(ConfigurationChanges = Constants.ConfigurationChangesList, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LetterInnFillmissingActivity : BaseElbaActivity<LetterInnFillmissingViewModel>
    {
        ErrorView errorView;
        Android.Widget.ProgressBar progressBar;
        LabeledNumberEditText innEditText;
        IMenuItem saveMenu;

        protected override int GetLayoutId()
        {
            return Resource.Layout.letter_innFillmissing;
        }
        public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
        {
            binder.Bind(() => innEditText.Text, () => Model.Inn);

            // Stops the user from typing while data is being loaded.
            binder.Bind(() => innEditText.Enabled, () => !Model.LoadingDataFromFocus);

            // Each text change is reported to Model.InnChanged, in addition to the two-way Text
            // binding.
            binder.BindAction(innEditText.OnTextChange(), Model.InnChanged);
            
            binder.Bind(() => progressBar.Visibility, () => Model.LoadingDataFromFocus.ToVisible());

            binder.BindAction(action => OnSaveClick += action, Model.Save);

            binder.Bind(() => SaveButtonIsEnabled, () => Model.SaveButtonEnabled);
            
            // The length limit is applied once, when Bind runs. It is not bound, so later changes
            // to Model.InnLength are not picked up.
            innEditText.SetMaxLength(Model.InnLength);

            // Whenever validation publishes a list, it replaces the errors shown in errorView.
            Model.validation.updateErrorList += list => errorView.Errors = list;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Focus is put back on the field every time the screen resumes, not only on the first
            // start.
            innEditText.RequestFocus();
        }
        
        protected override void OnActivityCreate()
        {
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            progressBar = FindViewById<Android.Widget.ProgressBar>(Resource.Id.loader);
            innEditText = FindViewById<LabeledNumberEditText>(Resource.Id.innEditText);
            
        }
        
        /// <summary>
        /// Starts as an empty delegate so OnOptionsItemSelected can invoke it without a null check.
        /// </summary>
        public event Action OnSaveClick = () => { };
        
        /// <summary>
        /// Until the menu exists this reads as enabled and ignores writes.
        /// </summary>
        bool SaveButtonIsEnabled
        {
            get { return saveMenu == null || saveMenu.IsEnabled; }
            set { saveMenu?.SetEnabled(value); }
        }
        
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            saveMenu = menu.FindItem(Resource.Id.saveButton);
            // The item always starts disabled. It is enabled only when the binder writes
            // Model.SaveButtonEnabled through SaveButtonIsEnabled.
            saveMenu.SetEnabled(false);
            return true;
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.saveButton)
            {
                OnSaveClick();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
