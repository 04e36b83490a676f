/*
 * Filter screen with three chip blocks (type, contractor and date) wired to a list-filter view
 * model. OnActivityCreate finds the views, and Bind builds the chips first and then routes clicks
 * to model methods through ModelBinder. OnResume re-checks the chips that match the model's
 * current choices. CreateChip tags each chip with a new Guid string and registers that Guid with
 * Model.AddFilter. Click handlers parse the string form of the clicked item back into a Guid and
 * pass it to the model. Subclasses fill the type block through SettingTypeBlock.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Chip;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public abstract class BaseListFilterActivity<TModel, TData> : BaseElbaActivity<TModel>
		where TModel : ListFilterBaseViewModel<TData>
	{
		protected ChipsBlock typeBlock;
		private ChipsBlock contractorBlock;
		protected ChipsBlock dateBlock;
		private Button applyFilters;

		protected abstract void SettingTypeBlock();

		protected override int GetLayoutId()
		{
			return Resource.Layout.filter_operation_activity;
		}

		protected override void OnActivityCreate()
		{
			typeBlock = FindViewById<ChipsBlock>(Resource.Id.operationTypes);
			contractorBlock = FindViewById<ChipsBlock>(Resource.Id.contractors);
			dateBlock = FindViewById<ChipsBlock>(Resource.Id.dates);
			applyFilters = FindViewById<Button>(Resource.Id.apply_filters);
		}
		
		/// <summary>
		/// Chips are created and registered before any click binding. This way every Guid parsed
		/// from a clicked item already has a filter entry in the model.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			SettingFilterViews();
			BindContractorBlock(binder);
			BindDateBlock(binder);
			binder.BindAction<Guid>(action =>
				{
					typeBlock.OnItemClick += t => action(Guid.Parse(t.ToString()));
				},
				id => Model.ChangeType(id));
			binder.BindAction(applyFilters.OnClick(), () => Model.Save());
			binder.BindAction(action => OnResetClick += action, () => Model.ResetAndCloseFilters());
		}
		
		/// <summary>
		/// Starts with an empty handler, so raising it from the reset menu item never hits a null
		/// delegate, even before Bind subscribes ResetAndCloseFilters.
		/// </summary>
		public event Action OnResetClick = () => { };

		private void BindContractorBlock(ModelBinder binder)
		{
			// The parsed id is ignored here: any item click in this block sets the contractor to
			// ListFilterDataHelper.EmptyContractor. The single item chip this class adds is
			// registered with Guid.Empty.
			binder.BindAction<Guid>(
				action => { contractorBlock.OnItemClick += (t) => action(Guid.Parse(t.ToString())); },
				_ => Model.ChangeContractor(ListFilterDataHelper.EmptyContractor));

			binder.Bind(() => contractorBlock.IsVisibleExtraChip, () => Model.ShowChoosedContractorFilter.ToVisible());
			binder.Bind(() => contractorBlock.TextExtraChip, () => Model.ChoosedContractorName);
			binder.Bind(() => contractorBlock.TextSelectChip, () => Model.TextSelectContractorButton);
			binder.BindAction(action => { contractorBlock.OnClickSelectChip += action; },
				() => Model.GoToChooseContractor());
			binder.BindAction(
				action => { contractorBlock.OnClickDefaultChip += action; },
				() => Model.ChangeContractor(null));

			// When the model reports a chosen contractor, the extra chip is checked. Its click is
			// bound to reapply Model.ChoosedContractor, which is read at click time.
			Model.ContractorFilterAction += () =>
			{
				contractorBlock.IsCheckedExtraChip = true;
				binder.BindAction(action => { contractorBlock.OnClickExtraChip += action; },
					() => Model.ChangeContractor(Model.ChoosedContractor));
			};
		}

		private void BindDateBlock(ModelBinder binder)
		{
			binder.BindAction<Guid>(action => dateBlock.OnItemClick += t => action(Guid.Parse(t.ToString())),
				id => Model.ChooseTimePeriod(id));
			binder.Bind(() => dateBlock.IsVisibleExtraChip, () => Model.ShowCustomChoosedPeriodFilter.ToVisible());
			binder.Bind(
				() => dateBlock.TextExtraChip,
				() => Model.CustomChoosedPeriod != null
					? Model.CustomChoosedPeriod.GetShortSpellingPeriod()
					: string.Empty);
			binder.Bind(() => dateBlock.TextSelectChip, () => Model.TextSelectPeriodButton);
			binder.BindAction(action => { dateBlock.OnClickExtraChip += action; },
				() => Model.ChooseTimePeriod(dateBlock.TagExtraChip, true));
			binder.BindAction(action => { dateBlock.OnClickSelectChip += action; },
				() => Model.GoToManualChooseTimePeriod());
			// A custom period is registered under the extra chip's tag, and that chip is checked.
			// A month period or today's period is looked up by id, then chosen and checked. Any
			// other period is ignored.
			Model.PeriodFilterAction += period =>
			{
				if (Model.ShowCustomChoosedPeriodFilter)
				{
					dateBlock.IsCheckedExtraChip = Model.ShowCustomChoosedPeriodFilter;
					Model.AddFilter(dateBlock.TagExtraChip, period);
				}
				else if (Model.GetMonths().ContainsValue(period) || Equals(period, Model.TodayPeriod))
				{
					Model.ChooseTimePeriod(Model.GetId(period));
					dateBlock.SetCheckedChip(Model.GetId(period));
				}
			};
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			// With no chosen period and no custom period, the default chip is checked. Otherwise
			// the block restores its previously checked chip.
			if (Model.ChoosedPeriod == null && !Model.ShowCustomChoosedPeriodFilter)
			{
				dateBlock.IsCheckedDefaultChip = true;
			}
			else
			{
				dateBlock.SetCheckedOldChip();
			}

			contractorBlock.SetCheckedOldChip();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			this.MenuInflater.Inflate(Resource.Menu.filters_menu, menu);
			return true;
		}
		
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_reset)
			{
				OnResetClick();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		protected virtual void SettingFilterViews()
		{
			SettingTypeBlock();
			SettingContractorBlock();
			SettingDateBlock();
		}

		private void SettingContractorBlock()
		{
			// Guid.Empty stands in for "no contractor". SettingContractorBlock checks this chip
			// only when the chosen contractor's Id is Guid.Empty. A contractor with any other Id
			// checks the extra chip instead.
			var offwayPayRegulationChip = CreateChip("Без контрагента", Guid.Empty);
			contractorBlock.AddChip(offwayPayRegulationChip, false);
			contractorBlock.IsCheckedExtraChip =
				Model.ChoosedContractor != null && Model.ChoosedContractor.Id != Guid.Empty;
			if (Model.ChoosedContractor?.Id == Guid.Empty)
			{
				contractorBlock.SetCheckedChip(Model.GetId(Guid.Empty));
			}
		}

		private void SettingDateBlock()
		{
			var todayChip = CreateChip("Сегодня", Model.TodayPeriod);
			dateBlock.AddChip(todayChip, false);
			foreach (var pair in Model.GetMonths())
			{
				// The second argument is true only for the entry whose key equals the last month
				// key returned by GetMonths.
				dateBlock.AddChip(CreateChip(pair.Key, pair.Value), Model.GetMonths().Last().Key == pair.Key);
			}

			// Each setup gives the extra chip a new tag. A saved custom period is then registered
			// under it, so a click on the extra chip can pass this tag to ChooseTimePeriod.
			dateBlock.TagExtraChip = Guid.NewGuid();

			if (Model.CustomChoosedPeriod != null)
			{
				Model.AddFilter(dateBlock.TagExtraChip, Model.CustomChoosedPeriod);
			}

			if (Model.ChoosedPeriod != null)
			{
				dateBlock.SetCheckedChip(Model.GetId(Model.ChoosedPeriod));
			}
		}

		/// <summary>
		/// Builds a checkable chip in the detail chip style with colour-state-list background and
		/// stroke, and hides the checked icon. The stroke width is 1 dip converted to pixels, so a
		/// display density of 3 gives 3 px. The chip's random tag is mapped to bindingValue in the
		/// model.
		/// </summary>
		protected Chip CreateChip(string text, object bindingValue)
		{
			var chip = new Chip(new ContextThemeWrapper(this, Resource.Style.ElbaDetailChipStyle));
			chip.Tag = Guid.NewGuid().ToString();
			chip.Text = text;
			chip.Checkable = true;
			chip.ChipBackgroundColor = ContextCompat.GetColorStateList(this, Resource.Color.elba_black_pearl);
			chip.CheckedIconVisible = false;
			chip.ChipStrokeColor = ContextCompat.GetColorStateList(this, Resource.Color.elba_silver_sand);
			chip.ChipStrokeWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
			Model.AddFilter(Guid.Parse(chip.Tag.ToString()), bindingValue);

			return chip;
		}
	}
}
