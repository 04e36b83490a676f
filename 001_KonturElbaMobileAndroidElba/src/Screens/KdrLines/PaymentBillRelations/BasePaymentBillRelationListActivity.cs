/*
 * An abstract Android screen that lists payment-bill relations in a RecyclerView under a sticky
 * header showing the related and total sums. When the model has no relations, it shows a no-items
 * block and a separate header instead. OnActivityCreate finds the views and builds the adapter.
 * Bind then forwards adapter events to the view model, binds adapter and view properties to model
 * values, and subscribes to the model's refresh and validation events. Bind uses adapter and
 * recyclerView, so OnActivityCreate must run before it.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.PaymentBillRelations
{
	/// <summary>
	/// TModel supplies the relation list, sums, validation and Save that every member below reads
	/// through Model.
	/// </summary>
	public abstract class BasePaymentBillRelationListActivity<TModel> : BaseElbaActivity<TModel>
		where TModel : PaymentBillRelationBaseViewModel
	{
		[Inject]
		private readonly IUiThread uiThread;

		[Inject]
		private readonly ILog log;

		private View noItemsBlock;
		private ErrorView errorView;
		private RecyclerView recyclerView;
		private StickyHeaderItemDecorator stickyHeaderItemDecorator;
		protected PaymentBillRelationListAdapter adapter;
		private SpecialTextView noItemsTextView;
		private View stickyHeaderForNoItems;

		private IMenuItem saveMenu;
		/// <summary>
		/// Starts with an empty handler so OnOptionsItemSelected can invoke it without a null
		/// check; Bind appends the save action to it.
		/// </summary>
		private event Action onSaveClick = () => { };

		/// <summary>
		/// Чтобы не обрезалась сумма в поле ввода - нужно уменьшить размер шрифта.
		/// </summary>
		private static readonly decimal MAX_VALUE_FOR_BIG_FONTSIZE = 999999999.99M;

		protected override int GetLayoutId() => Resource.Layout.list_activity;

		protected override void OnActivityCreate()
		{
			errorView = (ErrorView)FindViewById(Resource.Id.errorView);
			recyclerView = (RecyclerView)FindViewById(Resource.Id.recyclerView);
			recyclerView.SetBackgroundResource(Resource.Drawable.border);
			noItemsBlock = FindViewById(Resource.Id.notItemsWarning);
			noItemsTextView = (SpecialTextView)FindViewById(Resource.Id.notItemsSpecialText);
			// Created here because Bind subscribes to its events and attaches it to the
			// RecyclerView.
			adapter = new PaymentBillRelationListAdapter(LayoutInflater);
			// Inflated unattached (false); SetStickyHeaderForNoItems places it into
			// AppBarLayoutBox later.
			stickyHeaderForNoItems =
				LayoutInflater.Inflate(Resource.Layout.payment_bill_relation_list_no_items_sticky_header, AppBarLayoutBox, false);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// saveMenu stays null until OnCreateOptionsMenu runs; otherwise the save item's
			// visibility is re-synced with HasRelations on every resume.
			saveMenu?.SetVisible(Model.HasRelations);
		}

		public override void Bind(ModelBinder binder)
		{
			// On refresh the rows redraw, the sticky-header decorator is recreated, bound values
			// are pushed back to the views by Scatter, and the list jumps to the top.
			Model.RefreshUI += () =>
			                   {
				                   adapter.NotifyDataSetChanged();
				                   RefreshStickyHeader();
				                   viewContext.Binder.Scatter();
				                   ((LinearLayoutManager)recyclerView.GetLayoutManager()).ScrollToPositionWithOffset(0, 0);
			                   };
			var layoutManager = new BaseLinearLayoutManager(this, false, log);
			recyclerView.SetLayoutManager(layoutManager);

			stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapter);
			// Animates the header from OldValueRelatedMoney to RelatedMoney (argument 450), then
			// re-checks the model and writes the final value, so the header ends on the exact sum.
			adapter.UpdateHeader += async () =>
			                        {
				                        // Плавный пересчет
				                        await UIHelpers.CashMachineEffect(SetRelatedMoneyToHeader,
														Model.RelatedMoney, Model.OldValueRelatedMoney, 450)
													.ContinueWith(_ =>
													{
														Model.CheckRelatedMoney();
														SetRelatedMoneyToHeader(Model.RelatedMoney);
													});
			                        };
			// Row callbacks hand toggles, amount edits, remainder calculation, validation and the
			// show-remainder check to the model.
			adapter.ChangeRelationStatus += (item, isChecked) => { Model.ChangeRelation(item, isChecked); };
			adapter.ChangeRelationAmount += (item, amount) => { Model.ChangeSum(item, amount); };
			adapter.CalculateRelationRemainder += item => Model.CalculateRemainder(item);
			adapter.CheckRelationForError += item => Model.ValidationInput(item);
			adapter.IsShowRemainder += item => Model.IsShowRemainder(item);
			recyclerView.AddItemDecoration(stickyHeaderItemDecorator);
			recyclerView.SetAdapter(adapter);
			// Any scroll clears focus and hides the keyboard, so a focused input does not stay
			// active while rows move.
			recyclerView.AddOnScrollListener(new OnScrollListenerAction(() =>
			{
				CurrentFocus?.ClearFocus();
				UIHelpersAndroid.HideKeyboard();
			}));

			// Appends Model.Save to onSaveClick, so the save menu item triggers it.
			binder.BindAction(action => onSaveClick += action, () => Model.Save());
			// The adapter receives an array snapshot of ListDataSource, not the live sequence.
			binder.Bind(() => adapter.Items, () => Model.ListDataSource.ToArray());
			binder.Bind(() => adapter.RelatedMoney, () => Model.RelatedMoney);
			binder.Bind<decimal?>(() => adapter.Sum, () => Model.Sum);
			binder.Bind(() => adapter.TextLabelOfHeader, () => Model.TextForRelatedLabelHeader);
			// Both the no-items block and its header are shown exactly when the model has no
			// relations.
			binder.Bind(() => noItemsBlock.Visibility, () => (!Model.HasRelations).ToVisible());
			binder.Bind(() => stickyHeaderForNoItems.Visibility, () => (!Model.HasRelations).ToVisible());
			binder.Bind(() => noItemsTextView.Text, () => Model.GetNoItemsText());
			binder.Bind(() => Title, () => Model.Title);
			// Errors are applied through uiThread. The header switches to the warning look only
			// for a non-empty list, but SetAllAsError runs on every update, including an empty
			// one.
			Model.validation.updateErrorList += list => uiThread.Invoke(() =>
			{
				errorView.Errors = list;
				if (list.Any())
				{
					adapter.HolderHeader.SetWarningHeaderIfNeed();
				}

				binder.SetAllAsError();
			});

			SetStickyHeaderForNoItems();
		}

		/// <summary>
		/// Posts to the UI thread, so it can be called from the animation continuation; a null
		/// Model.Sum is passed as zero.
		/// </summary>
		private void SetRelatedMoneyToHeader(decimal sum)
		{
			RunOnUiThread(() =>
			{
				adapter.HolderHeader.UpdateData(sum, Model.Sum.GetValueOrDefault());
				adapter.HolderHeader.SetWarningHeaderIfNeed();
				stickyHeaderItemDecorator.UpdateHeader();
			});
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.saveAndCancel, menu);
			saveMenu = menu.FindItem(Resource.Id.save);
			saveMenu.SetTitle(Model.TitleTopRightButton);
			saveMenu.SetVisible(Model.HasRelations);
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.save)
			{
				onSaveClick();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void SetStickyHeaderForNoItems()
		{
			if (stickyHeaderForNoItems != null)
			{
				// Removing first keeps the view from being attached twice if this runs again.
				AppBarLayoutBox.RemoveView(stickyHeaderForNoItems);
				var sumTextViewFromStickyHeader = stickyHeaderForNoItems.FindViewById<MoneyTextViewBold>(Resource.Id.sumTextView);
				var relatedSumTextViewFromStickyHeader = stickyHeaderForNoItems.FindViewById<MoneyTextViewBold>(Resource.Id.relationSum);
				var labelFromStickyHeader = stickyHeaderForNoItems.FindViewById<TextView>(Resource.Id.paymentEntryTextview);
				// A null sum compares false here. Example: a Sum of 1,000,000,000.00 exceeds
				// 999,999,999.99, so all three views take the small_button_height size.
				if (Model.RelatedMoney > MAX_VALUE_FOR_BIG_FONTSIZE || Model.Sum > MAX_VALUE_FOR_BIG_FONTSIZE)
				{
					var maxTextSize = Resources.GetDimension(Resource.Dimension.small_button_height);
					sumTextViewFromStickyHeader.SetTextSize(ComplexUnitType.Px, maxTextSize);
					relatedSumTextViewFromStickyHeader.SetTextSize(ComplexUnitType.Px, maxTextSize);
					labelFromStickyHeader.SetTextSize(ComplexUnitType.Px, maxTextSize);
				}

				// The view with id sumTextView shows RelatedMoney, and relationSum shows Sum.
				sumTextViewFromStickyHeader.Sum = Model.RelatedMoney;
				relatedSumTextViewFromStickyHeader.Sum = Model.Sum;
				var lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				stickyHeaderForNoItems.LayoutParameters = lp;
				AppBarLayoutBox.AddView(stickyHeaderForNoItems);
			}
		}

		/// <summary>
		/// The field is replaced along with the attached decorator, so later
		/// SetRelatedMoneyToHeader calls update the instance that is actually drawing.
		/// </summary>
		private void RefreshStickyHeader()
		{
			recyclerView.RemoveItemDecoration(stickyHeaderItemDecorator);
			stickyHeaderItemDecorator = new StickyHeaderItemDecorator(adapter);
			recyclerView.AddItemDecoration(stickyHeaderItemDecorator);
		}
	}
}
