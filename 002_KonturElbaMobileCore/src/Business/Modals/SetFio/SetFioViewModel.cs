/*
 * Backs a modal page for editing a full name and a post. Init copies in the input, Save validates
 * and closes the page, and Output hands the whole view model back so the caller can read Fio, Post
 * and NeedSave.
 */
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.Modals.SetFio
{
	public class SetFioViewModel : ElbaViewModel, IDefineValidation, IModalPage, IInitableModel<SetFioInputData>
	{
		private string title;
		public Fullname Fio { get; set; }
		public string Post { get; set; }
		public bool NeedSave { get; set; }
		public override string Title => this.title;

		public void Init(SetFioInputData inputData)
		{
			this.Fio = inputData.Fio;
			this.title = inputData.Title;
			this.Post = inputData.Post;
			// Reset so that a save from an earlier use of this instance does not show up in the
			// output.
			NeedSave = false;
		}

		public IActionResult Save()
		{
			this.validation.AssertValidation();
			// Set only after the validation call returns, so a false NeedSave in the output means
			// Save did not finish.
			NeedSave = true;
			return Close();
		}

		/// <summary>
		/// Name, surname and patronymic must each pass the Russian-letters check; Post has no rule.
		/// </summary>
		public void Define(ValidationRules validationRules)
		{
			validationRules
				.Add(() => Fio.Name, new OnlyRussianCharactersValidator("Имя должно состоять только из букв русского алфавита"));
			validationRules
				.Add(() => Fio.Surname, new OnlyRussianCharactersValidator("Фамилия должна состоять только из букв русского алфавита"));
			validationRules.Add(() => Fio.Patronymic,	new OnlyRussianCharactersValidator("Отчество должно состоять только из букв русского алфавита"));
		}


		public object Output()
		{
			return this;
		}
	}
}
