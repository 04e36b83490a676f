/*
 * Backs a modal screen that creates a contractor group from a typed name. Save creates the group
 * through the repository, keeps an item with the returned id and the typed name, and sets
 * NeedSave. Output then wraps that item in a combobox result for the screen that opened this one.
 * If Output is read without a prior Save, it returns a placeholder item with a null id, and
 * NeedSave stays false.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;

namespace Kontur.Elba.Mobile.Core.Business.Groups
{
	public class CreateContractorGroupViewModel : ElbaViewModel, IModalPage, IDefineValidation
	{
		private readonly GroupRepository groupRepository;
		private readonly ContractorGroupNameValidator contractorGroupNameValidator;
		private ContractorGroupItem newContractorGroupItem;

		public override string Title
		{
			get { return "Новая группа"; }
		}

		public bool CanSave
		{
			get { return GroupName.IsFilled(); }
		}

		public string GroupName { get; set; }
		private bool NeedSave { get; set; }

		public CreateContractorGroupViewModel(GroupRepository groupRepository, ContractorGroupNameValidator contractorGroupNameValidator)
		{
			this.groupRepository = groupRepository;
			this.contractorGroupNameValidator = contractorGroupNameValidator;
		}

		public IActionResult Save()
		{
			// Validation is checked before anything is written to the repository.
			validation.AssertValidation();
			var group = groupRepository.CreateContractorGroup(GroupName);
			newContractorGroupItem = new ContractorGroupItem(group.Id, GroupName);
			NeedSave = true;
			return new CloseCurrentAndPreviosScreensActionResult();
		}

		public object Output()
		{
			if (newContractorGroupItem == null)
			{
				newContractorGroupItem = new ContractorGroupItem(null, "Нет группы");
			}

			// NeedSave tells the receiver whether a new group was actually created or whether only
			// the placeholder is being returned.
			return new ComboboxResult<ContractorGroupItemForComboboxSelector>(NeedSave, new ContractorGroupItemForComboboxSelector(newContractorGroupItem));
		}

		public void Define(ValidationRules validationRules)
		{
			validationRules.Add(() => GroupName, contractorGroupNameValidator);
		}
	} 
}
