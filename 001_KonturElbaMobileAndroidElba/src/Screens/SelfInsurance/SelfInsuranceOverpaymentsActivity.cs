/*
 * Lets the user edit two overpayment sums, each in a decimal field bound to
 * SelfInsuranceOverpaymentsViewModel. Each field has a button that appears when the model allows
 * restoring that sum, through ReturnPfrInsuranceFixedElbaSum or ReturnFfomsElbaSum. Saving is not
 * a button in the layout but the complete item of the options menu: OnOptionsItemSelected raises
 * OnSaveClick, which Bind has connected to Model.Save.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using ModelBinder = Kontur.Elba.Mobile.Core.ModelBinding.Binding.ModelBinder;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
	[InnerPageStyle]
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
	public class SelfInsuranceOverpaymentsActivity : BaseElbaActivity<SelfInsuranceOverpaymentsViewModel>
	{
		/// <summary>
		/// Starts with an empty handler, so OnOptionsItemSelected can raise it without a null check
		/// even if Bind has not subscribed yet.
		/// </summary>
		public event Action OnSaveClick = () => { };
		private LabeledDecimalEditText pfrInsuranceFixedLabeledDecimalEditText;
		private Button returnPfrInsuranceFixedLabeledButton;
		private LabeledDecimalEditText ffomsLabeledDecimalEditText;
		private Button returnFfomsLabeledButton;

		protected override int GetLayoutId()
		{
			return Resource.Layout.SelfInsuranceOverpayments;
		}

		protected override void OnActivityCreate()
		{
			pfrInsuranceFixedLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.pfrInsuranceFixedLabeledDecimalEditText);
			returnPfrInsuranceFixedLabeledButton = FindViewById<Button>(Resource.Id.returnPfrInsuranceFixedLabeledButton);

			ffomsLabeledDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.ffomsLabeledDecimalEditText);
			returnFfomsLabeledButton = FindViewById<Button>(Resource.Id.returnFfomsLabeledButton);
		}

		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => pfrInsuranceFixedLabeledDecimalEditText.Sum, () => Model.PfrInsuranceFixed);
			binder.Bind(() => ffomsLabeledDecimalEditText.Sum, () => Model.Ffoms);
			
			binder.Bind(() => returnPfrInsuranceFixedLabeledButton.Visibility, () => Model.ShowPfrInsuranceFixedReturnButton.ToVisible());
			binder.BindAction(returnPfrInsuranceFixedLabeledButton.OnClick(), () => Model.ReturnPfrInsuranceFixedElbaSum());
			
			binder.Bind(() => returnFfomsLabeledButton.Visibility, () => Model.ShowFfomsElbaSumReturnButton.ToVisible());
			binder.BindAction(returnFfomsLabeledButton.OnClick(), () => Model.ReturnFfomsElbaSum());

			// The first lambda receives the binder's handler and adds it to OnSaveClick, so a tap
			// on the complete menu item runs Model.Save.
			binder.BindAction(action => OnSaveClick += action, () => Model.Save());
		}

		/// <summary>
		/// The inflated menu must contain the action_complete item that OnOptionsItemSelected
		/// checks for. Returning true makes the menu show.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.complete_action_menu, menu);
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Only the complete item is handled and reported as consumed here; any other item goes
			// to the base implementation.
			if (item.ItemId == Resource.Id.action_complete)
			{
				OnSaveClick();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
