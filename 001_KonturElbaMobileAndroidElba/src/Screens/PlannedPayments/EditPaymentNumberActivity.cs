/*
 * Screen for editing a payment number: one numeric field bound to the model's number and warning,
 * with saving done from a toolbar menu item. The item's enabled state follows Model.CanSave. Taps
 * on it reach Model.Save through the OnSaveClick event, which Bind subscribes to.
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
  [InnerPageStyle]
  [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
  public class EditPaymentNumberActivity : BaseElbaActivity<EditPaymentNumberViewModel>
  {
    private LabeledNumberEditText numberEditText;
    /// <summary>
    /// Starts with an empty handler so that Invoke works even before Bind subscribes.
    /// </summary>
    public event Action OnSaveClick = () => { };
    private IMenuItem saveMenu;

    private bool saveButtonEnabled
    {
      // Until OnCreateOptionsMenu has found the item, the getter reports true and the setter does
      // nothing.
      get => saveMenu == null || saveMenu.IsEnabled;
      set => saveMenu?.SetEnabled(value);
    }

    protected override int GetLayoutId()
    {
      return Resource.Layout.edit_payment_number;
    }

    protected override void OnActivityCreate()
    {
      numberEditText = FindViewById<LabeledNumberEditText>(Resource.Id.numberEditText);
    }

    public override void Bind(Core.ModelBinding.Binding.ModelBinder binder)
    {
      binder.Bind(() => numberEditText.Sum, () => Model.Number);
      binder.Bind(() => numberEditText.WarningText, () => Model.WarningText);
      binder.BindAction(numberEditText.OnTextChange(), Model.NumberChanged);
      binder.Bind(() => saveButtonEnabled, () => Model.CanSave);
      binder.BindAction(action => OnSaveClick += action, Model.Save);
    }
    
    public override bool OnCreateOptionsMenu(IMenu menu)
    {
      MenuInflater.Inflate(Resource.Menu.save_menu, menu);
      saveMenu = menu.FindItem(Resource.Id.save);
      return true;
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      // Only the save item is handled here; every other item goes to the base class.
      if (item.ItemId == Resource.Id.save) {
        OnSaveClick.Invoke();
        return true;
      }

      return base.OnOptionsItemSelected(item);
    }
  }
}
